/*
 * Hosts a web view that receives JSON messages from page JavaScript, hides the loading overlay on
 * the first message, and sends each message by its function type to a local exit check, to
 * nothing, or on to JavascriptAdapter. Back navigation first tries the web view's own history;
 * once that is used up, it asks for a leave confirmation. The answer comes back through the static
 * BackAction into Confirmation, which closes popups, pops the activity and reports the result
 * through ExitAction. BackAction, ExitAction, IsShowLoading and _isWebViewActive are static, so
 * they are shared by every instance of the page.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Forms.CustomClasses;
using Eldavel.Mobile.Shared.Forms.Helpers.WebviewHelpers;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Models.Manager.JavaScript;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldavel.Mobile.Shared.Forms.Components.WebView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPage : ContentPage
    {
        private void DisplayDataFromJavascript(string data)
        {
            try
            {
                // _isLoading starts true, so only the first message hides the overlay. The hide is
                // posted to the main thread because it changes UI.
                if (_isLoading)
                {
                    _isLoading = false;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DependencyService.Get<ILoading>().HideLoadingPage();
                    });
                }
                // Only the base model is read here, to get Functiontype. The untouched JSON string
                // is what gets passed on. Invalid JSON, or JSON that deserializes to null, throws
                // and ends up in the catch block below.
                JavascriptFunctionalTypes type =
                    (JavascriptFunctionalTypes)JsonConvert.DeserializeObject<JavascriptDataModelBase>(data).Functiontype;
                switch (type)
                {
                    case JavascriptFunctionalTypes.WebPageEventTriggered:
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // A WebPageEventTriggered message exits only while gridExit is shown.
                            // Otherwise it is dropped and never reaches the adapter.
                            if (gridExit.IsVisible)
                            {
                                WebViewPageViewModel.ExitAction.Invoke(true);
                            }
                        });
                        return;
                    case JavascriptFunctionalTypes.Ignore:
                        return;
                }

                // Any type other than the two handled above falls through to here.
                JavascriptAdapter.DataFromJavascript(data);
              
            }
            catch (Exception ex) when (ex != null)
            {
                DependencyService.Get<ILoggerException>().LogErrors("WebViewPage", "DisplayDataFromJavascript",
                    ex.Message, ex, ex.StackTrace);
            }
        }
        public WebViewPage()
        {
            try
            {
                InitializeComponent();
                
                
                // Clearing the static delegate before subscribing leaves Confirmation as its
                // single handler, even if an earlier page instance attached one.
                if (WebViewPage.BackAction != null)
                {
                    WebViewPage.BackAction = null;
                }
                WebViewPage.BackAction += Confirmation;
                
                // This registration is what routes JavaScript messages into
                // DisplayDataFromJavascript.
                webViewSource.RegisterAction(DisplayDataFromJavascript);
                
                // IsShowLoading is static, so it must be set before the page is constructed to
                // take effect.
                if (IsShowLoading)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Task.Delay(Constants.DELAY_FOURTHOUSANDFIFTY);
                        DependencyService.Get<ILoading>().ShowLoadingPage();
                    });
                }
            }

            catch (Exception ex) when (ex != null)
            {
                DependencyService.Get<ILoggerException>().LogErrors("WebViewPage", "WebViewPage",
                    ex.Message, ex, ex.StackTrace);
            }
        }
        bool _isLoading = true;
        public static Action<object> BackAction { get; set; }

        public static bool IsShowLoading { get; set; }

        static bool _isWebViewActive = false;
        public static Action<bool> ExitAction { get; set; }
        protected override void OnAppearing()
        {
            // _isWebViewActive tracks visibility, and ShowCloseConfirmationAlert uses it to choose
            // between prompting and exiting directly.
            _isWebViewActive = true;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            _isWebViewActive = false;
            base.OnDisappearing();
        }

        public void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            try
            {
                OnBackButtonPressed();
            }
            catch (Exception ex) when (ex != null)
            {
                DependencyService.Get<ILoggerException>().LogErrors("WebViewPage", "OnTapGestureRecognizerTapped", ex.Message, ex, ex.StackTrace);
            }
        }

        public void OnExitButtonTapped(object sender, EventArgs args)
        {
            try
            {
                // When gridExit is visible, the exit skips the confirmation alert.
                if (gridExit.IsVisible)
                {
                    WebViewPageViewModel.ExitAction.Invoke(true);
                    return;
                }

                ShowCloseConfirmationAlert();
            }
            catch (Exception ex) when (ex != null)
            {
                DependencyService.Get<ILoggerException>().LogErrors("WebViewPage", "OnExitButtonTapped", ex.Message, ex, ex.StackTrace);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                // GoBack returning false means there is no web history left. Open popups are
                // closed in either case.
                if (!webViewSource.GoBack())
                {
                    // The alert task is not awaited, so the popup check below runs at once.
                    ShowCloseConfirmationAlert();
                }
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    PopupNavigation.Instance.PopAllAsync(true);
                }
                // Returning true stops the platform's default back handling. The page is left in
                // place here; leaving goes through Confirmation.
                return true;
            }
            catch (Exception ex) when (ex != null)
            {
                DependencyService.Get<ILoggerException>().LogErrors("WebViewPage", "OnBackButtonPressed", ex.Message, ex, ex.StackTrace);
                return true;
            }
        }

        public static async Task ShowCloseConfirmationAlert()
        {
            if (_isWebViewActive)
            {
                // BackAction is given to the alert as its callback, so the user's answer reaches
                // Confirmation.
                await Alert.ShowConfirmationAlertAsync(Constants.HEADING_EXIT, Constants.ALERT_LEAVEPAGE, BackAction);
            }
            else
            {
                // When the page is not showing, no prompt appears and the exit is reported as
                // confirmed.
                ExitAction?.Invoke(true);
            }
        }
        static void Confirmation(object obj)
        {
            try
            {
                // obj must be a boxed bool; any other value makes the cast throw, and the error is
                // logged. On true, popups are closed, the activity is popped and ExitAction gets
                // true. On false, only ExitAction(false) runs.
                if ((bool)obj)
                {
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        PopupNavigation.Instance.PopAllAsync(true);
                    }
                    DependencyService.Get<IMenuNavigation>().StartAct(ActivityList.Pop);
                    ExitAction?.Invoke(true);
                }
                else
                {
                    ExitAction?.Invoke(false);
                }
            }
            catch (Exception ex) when (ex != null)
            {
                DependencyService.Get<ILoggerException>().LogErrors("WebViewPage", "Confirmation",
                    ex.Message, ex, ex.StackTrace);
            }

        }
    }
}
