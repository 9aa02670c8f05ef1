/*
 * Backs a popup that shows a signature image with a name. Both properties notify bindings only
 * when they get a new value. CloseCommand pops the topmost page of Rg.Plugins.Popup's popup stack
 * with animation.
 */
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Eldavel.Mobile.Shared.Forms.ViewModels
{
    /// <summary>
    /// Shows a saved signature with the signer's name; Close closes the popup.
    /// </summary>
    public class SignaturePopupViewModel : BaseViewModel
    {
        #region Declarations
        private ImageSource _signatureImage;
        private string _name;
        #endregion

        #region Properties
        public ImageSource SignatureImage
        {
            get { return _signatureImage; }
            set
            {
                if (_signatureImage != value)
                {
                    _signatureImage = value;
                    OnPropertyChanged(nameof(SignatureImage));
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public ICommand CloseCommand { get; set; }
        #endregion

        #region Constructor
        public SignaturePopupViewModel()
        {
            // PopAsync removes whichever popup is currently on top, so this closes the right popup
            // only while it is the topmost one.
            CloseCommand = new Command(async () => await PopupNavigation.Instance.PopAsync(true));
        }
        #endregion
    }
}
