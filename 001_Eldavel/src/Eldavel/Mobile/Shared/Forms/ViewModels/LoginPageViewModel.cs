/*
 * Checks the entered email and password, checks for internet access, then signs in through
 * AccountService in two awaited calls: MobileLoginAsync, then GetLoggedInUserAsync with the same
 * login object. Each failure clears the busy indicator and shows one message through ShowMessage.
 * On success it starts SyncService's sync without waiting for it and asks Util.ImenuNavigation to
 * open the main activity. Any exception thrown along the way is caught, shown as a generic login
 * error and logged.
 */
using System;
using System.Windows.Input;
using Eldavel.Mobile.Shared.Api;
using Eldavel.Mobile.Shared.Forms.Components.Accounts.Views;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models;
using Eldavel.Mobile.Shared.Sync;
using Xamarin.Forms;

namespace Eldavel.Mobile.Shared.Forms.ViewModels
{
    /// <summary>
    /// Signs the user in, stores the user, starts the first sync and hands over to the app's main
    /// page through Util.ImenuNavigation.
    /// </summary>
    public class LoginPageViewModel : BaseViewModel
    {
        private string _userName, _password, _msgText;
        private bool _isMsgVisible, _isIndicatorVisible;
        /// <summary>
        /// Initial colour of the message text; nothing in this class changes it.
        /// </summary>
        private Color _msgColor = Color.FromHex("#8E0000");

        /// <summary>
        /// Each setter raises PropertyChanged only when the value actually changes, so assigning
        /// the same value again notifies no binding.
        /// </summary>
        public string UserName { get { return _userName; } set { if (_userName != value) { _userName = value; OnPropertyChanged(nameof(UserName)); } } }
        public string Password { get { return _password; } set { if (_password != value) { _password = value; OnPropertyChanged(nameof(Password)); } } }
        public string MsgText { get { return _msgText; } set { if (_msgText != value) { _msgText = value; OnPropertyChanged(nameof(MsgText)); } } }
        public bool IsMsgVisible { get { return _isMsgVisible; } set { if (_isMsgVisible != value) { _isMsgVisible = value; OnPropertyChanged(nameof(IsMsgVisible)); } } }
        public Color MsgColor { get { return _msgColor; } set { if (_msgColor != value) { _msgColor = value; OnPropertyChanged(nameof(MsgColor)); } } }
        public bool IsIndicatorVisible { get { return _isIndicatorVisible; } set { if (_isIndicatorVisible != value) { _isIndicatorVisible = value; OnPropertyChanged(nameof(IsIndicatorVisible)); } } }

        public ICommand SignInCommand { get; set; }
        public ICommand ForgotPasswordCommand { get; set; }

        public LoginPageViewModel()
        {
            SignInCommand = new Command(OnSignIn);
            // Replacing MainPage swaps the whole root page instead of pushing one, so there is no
            // back step to this login page.
            ForgotPasswordCommand = new Command(() => Application.Current.MainPage = new ForgotPasswordPage());
        }

        private async void OnSignIn()
        {
            try
            {
                // Hides any message left from an earlier attempt before the new checks run.
                IsMsgVisible = false;
                // The user name must hold a non-blank character, but the password only has to be
                // non-empty, so a password of spaces passes this check.
                if (string.IsNullOrWhiteSpace(UserName) || string.IsNullOrEmpty(Password))
                {
                    ShowMessage(Constants.VALIDATION_COMPLETEEMAILANDPWD);
                    return;
                }

                // Connectivity is checked before any network call, so an offline attempt never
                // reaches the server.
                if (!AppSettings.SyncSettings.HasInternetAccess)
                {
                    ShowMessage(Constants.ALERT_CHECKINTERNETCONNECTIVITY);
                    return;
                }

                // The indicator goes on only after the local checks pass; every later exit path
                // turns it off again.
                IsIndicatorVisible = true;
                // Only the email is trimmed; the password is sent exactly as typed.
                var login = new UserLogin { Email = UserName.Trim(), Password = Password };
                var response = await AccountService.MobileLoginAsync(login);
                if (!response.Success)
                {
                    // A refusal carries the server's error code; a transport failure carries -1 or -2.
                    IsIndicatorVisible = false;
                    // An ErrorCode of 401 gives the invalid email-or-password message, while -1,
                    // -2 or 0 give the generic cannot-sign-in message.
                    ShowMessage(response.ErrorCode > 0 ? Constants.ALERT_INVALIDEMAILANDPWD : Constants.ALERT_CANNOTSIGNIN);
                    return;
                }

                var user = await AccountService.GetLoggedInUserAsync(login);
                if (!user.Success)
                {
                    IsIndicatorVisible = false;
                    ShowMessage(Constants.ALERT_CANNOTSIGNIN);
                    return;
                }

                // The first sync brings the orgs, sites and types the main page works with.
                _ = SyncService.Instance.RunSynchronizeAsync();
                // The sync task is discarded, so navigation does not wait for it; if
                // ImenuNavigation is null, nothing navigates and only the indicator is hidden.
                Util.ImenuNavigation?.StartAct(ActivityList.Main);
                IsIndicatorVisible = false;
            }
            catch (Exception ex)
            {
                IsIndicatorVisible = false;
                ShowMessage(Constants.ALERT_ERRORDURINGLOGIN);
                Logger.LogException(nameof(LoginPageViewModel), nameof(OnSignIn), ex.Message, ex, ex.StackTrace, false, true);
            }
        }

        /// <summary>
        /// Sets the text first and then makes the message visible.
        /// </summary>
        private void ShowMessage(string message)
        {
            MsgText = message;
            IsMsgVisible = true;
        }
    }
}
