/*
 * Captures a drawn signature, writes it as a PNG into the app's pictures folder and passes the
 * file name to the static SaveAction callback. The save button is enabled only after a stroke is
 * completed and is disabled again by clearing, so an empty pad cannot be saved.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SignaturePad.Forms;
using System.IO;
using Eldavel.Mobile.Shared.Forms.Components.Main;
using Eldavel.Mobile.Shared.Forms.Interfaces;

namespace Eldavel.Mobile.Shared.Forms.Components.Signature.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturePage : ContentPage
    {
        /// <summary>
        /// Static, so it is shared by every page instance; if it is unset, the file is still
        /// written but no one is told.
        /// </summary>
        public static Action<string> SaveAction { get; set; }

		public SignaturePage()
		{
			InitializeComponent();

            this.btn_save.Clicked += SaveClicked;
            this.btn_clr.Clicked += ClearClicked; 
            this.sig_view.SignaturePadCanvas.StrokeCompleted += this.SignCompleted;
            this.btn_save.IsEnabled = false;
		}

        private void SignCompleted(object sender, EventArgs e)
        {
            this.btn_save.IsEnabled = true;
        }

        private void ClearClicked(object sender, EventArgs e)
        {
            this.sig_view.Clear();
            this.btn_save.IsEnabled = false;
        }

        private async void SaveClicked(object sender, EventArgs e)
        {
            try
            {
                // Renders black strokes on a white background.
                using (var stream = await sig_view.GetImageStreamAsync(SignatureImageFormat.Png, Color.Black, Color.White, true, true))
                {
                    var fileName = DateTime.Now.ToDateTimeString(Constants.FORMAT_DATETIMEDEFAULT) + Constants.IMG_SIGNFORMAT;

                    var memStream = new MemoryStream();
                    stream.CopyTo(memStream);
                    File.WriteAllBytes(Path.Combine(AppSettings.PicturesPath, fileName), memStream.ToArray());

                    // Runs only after the file has been written successfully.
                    SaveAction?.Invoke(fileName);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged rather than rethrown, and SaveAction is then not called.
                DependencyService.Get<ILoggerException>().LogErrors("SignaturePage", nameof(SaveClicked), ex.Message, ex, ex.StackTrace);
            }
        }
    }
}
