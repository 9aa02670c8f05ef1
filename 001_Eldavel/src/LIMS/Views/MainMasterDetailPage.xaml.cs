/*
 * Builds the app's flyout shell with a navigation stack rooted at SamplesPage, and exposes static
 * delegates so other code can push or pop pages on that stack or close the flyout menu. Each push
 * or pop awaits the navigation, then hides the flyout, and failures are logged rather than
 * rethrown.
 */
using Eldavel.Mobile.Shared.Logging;
using LIMS.ViewModels;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LIMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMasterDetailPage : FlyoutPage
    {
        public static Action PresentAction { get; set; }
        public static Action<ContentPage> PushPageAction { get; set; }
        public static Action PopPageAction { get; set; }

        public MainMasterDetailPage()
        {
            try
            {
                InitializeComponent();
                MainMasterDetailPageViewModel.ClearActions();
                // Handlers are appended with +=, so invoking a static delegate runs this
                // instance's method along with any handlers already attached.
                PresentAction += Present;
                PushPageAction += PushPage;
                PopPageAction += PopPage;
                IsPresented = false;
               
                Detail = new NavigationPage(new SamplesPage());
            }
            catch (Exception ex)
            {
                Logger.LogException(nameof(MainMasterDetailPage), nameof(MainMasterDetailPage), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Being async void, callers cannot await it, so the try block is the only place navigation
        /// errors are caught.
        /// </summary>
        private async void PopPage()
        {
            try
            {
                await Detail.Navigation.PopAsync();
                Present();
            }
            catch (Exception ex)
            {
                Logger.LogException(nameof(MainMasterDetailPage), nameof(PopPage), ex.Message, ex, ex.StackTrace);
            }
        }

        private async void PushPage(ContentPage page)
        {
            try
            {
                await Detail.Navigation.PushAsync(page);
                Present();
            }
            catch (Exception ex)
            {
                Logger.LogException(nameof(MainMasterDetailPage), nameof(PushPage), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Despite its name, this hides the flyout rather than showing it.
        /// </summary>
        private void Present()
        {
            IsPresented = false;
        }

    }
}
