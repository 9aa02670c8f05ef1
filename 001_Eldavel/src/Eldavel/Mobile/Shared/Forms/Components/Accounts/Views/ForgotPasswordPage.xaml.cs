/*
 * Builds the forgot-password page by loading its compiled XAML, binding a new view model and
 * tinting the indicator with translucent black. Any failure is logged, not rethrown.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Utilities;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Xamarin.Essentials;

namespace Eldavel.Mobile.Shared.Forms.Components.Accounts.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : ContentPage
    {
        public ForgotPasswordPage()
        {
            try
            {
                // Must run first, because it creates the named gl_indicator element that the tint
                // step uses.
                InitializeComponent();

                BindingContext = new ForgotPasswordPageViewModel();

                gl_indicator.BackgroundColor = new Color(0, 0, 0, Constants.MAGICNUMBER_ZEROPOINTTWO);
            }
            catch (Exception ex)
            {
                // The page is still returned after logging, possibly without a binding context.
                DependencyService.Get<ILoggerException>().LogErrors("ForgotPasswordPage", "ForgotPasswordPage",
                    ex.Message, ex, ex.StackTrace, false, true);
            }
        }
    }
}
