/*
 * Builds the login screen by loading its XAML layout, binding it to a new LoginPageViewModel and
 * tinting the loading indicator, with any construction error logged through a platform logger.
 */
using System;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldavel.Mobile.Shared.Forms.Components.Accounts.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            try
            {
                InitializeComponent();
                BindingContext = new LoginPageViewModel();
                // Black at the constant's alpha dims the indicator's background.
                gl_indicator.BackgroundColor = new Color(0, 0, 0, Constants.MAGICNUMBER_ZEROPOINTTWO);
            }
            catch (Exception ex)
            {
                // The exception is logged, not rethrown, so steps after a failing line are
                // skipped.
                DependencyService.Get<ILoggerException>().LogErrors("LoginPage", "LoginPage", ex.Message, ex, ex.StackTrace, false, true);
            }
        }
    }
}
