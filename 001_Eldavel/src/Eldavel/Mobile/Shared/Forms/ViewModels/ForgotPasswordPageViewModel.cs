/*
 * Validates the typed email in a fixed order (blank, then format, then internet access), and each
 * failure shows its message and stops before any request. Only then is the reset sent; the success
 * panel replaces the form when the server accepts it, and a refusal code picks the message
 * instead. Exceptions end in the generic could-not-send message and are logged. Back and the
 * sign-in link both replace the app's main page with a new LoginPage.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Eldavel.Mobile.Shared.Api;
using Eldavel.Mobile.Shared.Forms.Components.Accounts.Views;
using Eldavel.Mobile.Shared.Logging;
using Xamarin.Forms;

namespace Eldavel.Mobile.Shared.Forms.ViewModels
{
    /// <summary>
    /// Asks the server to send a password reset to the typed email, then shows the success panel.
    /// </summary>
    public class ForgotPasswordPageViewModel : BaseViewModel
    {
        private string _email, _msgText;
        /// <summary>
        /// The form starts visible and the success panel hidden; OnSubmit swaps them once.
        /// </summary>
        private bool _isMsgVisible, _isIndicatorVisible, _isForgotPasswordVisible = true, _isSuccessVisible;
        /// <summary>
        /// Nothing in this class changes the colour, so every message shows in this dark red.
        /// </summary>
        private Color _msgColor = Color.FromHex("#8E0000");

        /// <summary>
        /// Each setter raises PropertyChanged only when the value really changes, so repeated sets
        /// do not redraw.
        /// </summary>
        public string Email { get { return _email; } set { if (_email != value) { _email = value; OnPropertyChanged(nameof(Email)); } } }
        public string MsgText { get { return _msgText; } set { if (_msgText != value) { _msgText = value; OnPropertyChanged(nameof(MsgText)); } } }
        public bool IsMsgVisible { get { return _isMsgVisible; } set { if (_isMsgVisible != value) { _isMsgVisible = value; OnPropertyChanged(nameof(IsMsgVisible)); } } }
        public Color MsgColor { get { return _msgColor; } set { if (_msgColor != value) { _msgColor = value; OnPropertyChanged(nameof(MsgColor)); } } }
        public bool IsIndicatorVisible { get { return _isIndicatorVisible; } set { if (_isIndicatorVisible != value) { _isIndicatorVisible = value; OnPropertyChanged(nameof(IsIndicatorVisible)); } } }
        public bool IsForgotPasswordVisible { get { return _isForgotPasswordVisible; } set { if (_isForgotPasswordVisible != value) { _isForgotPasswordVisible = value; OnPropertyChanged(nameof(IsForgotPasswordVisible)); } } }
        public bool IsSuccessVisible { get { return _isSuccessVisible; } set { if (_isSuccessVisible != value) { _isSuccessVisible = value; OnPropertyChanged(nameof(IsSuccessVisible)); } } }

        public ICommand SubmitCommand { get; set; }
        public ICommand BackCommand { get; set; }
        public ICommand SetSignInPageCommand { get; set; }

        public ForgotPasswordPageViewModel()
        {
            SubmitCommand = new Command(OnSubmit);
            BackCommand = new Command(() => Application.Current.MainPage = new LoginPage());
            SetSignInPageCommand = new Command(() => Application.Current.MainPage = new LoginPage());
        }

        private async void OnSubmit()
        {
            try
            {
                // Hides any earlier message so a new attempt starts clear; ShowMessage shows it
                // again.
                IsMsgVisible = false;
                // Blank input is caught first, so Trim below never runs on null.
                if (string.IsNullOrWhiteSpace(Email))
                {
                    ShowMessage(Constants.MSG_ENTEREMAILADDRESS);
                    return;
                }

                var email = Email.Trim();
                if (!Regex.IsMatch(email, Constants.REGEX_EMAIL))
                {
                    ShowMessage(Constants.MSG_INVALIDEMAILADDRESS);
                    return;
                }

                // The network check comes after validation, so a badly formed address is reported
                // even when offline.
                if (!AppSettings.SyncSettings.HasInternetAccess)
                {
                    ShowMessage(Constants.ALERT_CANNOTSENDFORGOTTENPASS);
                    return;
                }

                // The indicator spans only the request; if the call throws, the catch hides it.
                IsIndicatorVisible = true;
                var response = await RegistrationService.ForgottenPasswordAsync(email);
                IsIndicatorVisible = false;
                // Both must hold: a successful call whose Result is false still goes through the
                // error-code switch below.
                if (response.Success && response.Result)
                {
                    // On success the message line stays hidden, since it was cleared at the start.
                    IsForgotPasswordVisible = false;
                    IsSuccessVisible = true;
                    return;
                }

                // Example: ErrorCode 1005 shows ERR_ACCNOTFOUND, while 1006, 1001 or any unlisted
                // code falls to the default message.
                switch (response.ErrorCode)
                {
                    case AccountErrorCodes.AccountNotFound:
                        ShowMessage(Constants.ERR_ACCNOTFOUND);
                        break;
                    case AccountErrorCodes.AccountLocked:
                        ShowMessage(Constants.ERR_ACCLOCKED);
                        break;
                    case AccountErrorCodes.AccountRetired:
                        ShowMessage(Constants.ERR_ACCRETIRED);
                        break;
                    case AccountErrorCodes.AccountNeverActivated:
                        ShowMessage(Constants.ERR_ACCNEVERBEENSIGNEDIN);
                        break;
                    default:
                        ShowMessage(Constants.ERR_ACCCOULDNOTSEND);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The indicator may still be on if the request threw, so it is reset before the
                // message shows.
                IsIndicatorVisible = false;
                ShowMessage(Constants.ERR_ACCCOULDNOTSEND);
                Logger.LogException(nameof(ForgotPasswordPageViewModel), nameof(OnSubmit), ex.Message, ex, ex.StackTrace, false, true);
            }
        }

        private void ShowMessage(string message)
        {
            // The text is set before the line is made visible, so the old text never shows.
            MsgText = message;
            IsMsgVisible = true;
        }
    }
}
