using System.Linq;
using Eldavel.Mobile.Shared.Forms.Components.Loading.Views;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using LIMS.Droid.DependencyClasses;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(LoadingService))]
namespace LIMS.Droid.DependencyClasses
{
    /// <summary>
    /// Shows the shared LoadingView in a popup above the page; both calls may come from any
    /// thread and run on the main thread.
    /// </summary>
    public class LoadingService : ILoading
    {
        private static PopupPage _loadingPage;

        public void ShowLoadingPage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // A page left from an earlier run of the activity is no longer on the stack.
                if (_loadingPage != null && PopupNavigation.Instance.PopupStack.Contains(_loadingPage))
                    return;

                _loadingPage = new PopupPage { CloseWhenBackgroundIsClicked = false, Content = new LoadingView() };
                PopupNavigation.Instance.PushAsync(_loadingPage, false);
            });
        }

        public void HideLoadingPage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_loadingPage == null || !PopupNavigation.Instance.PopupStack.Contains(_loadingPage))
                    return;

                PopupNavigation.Instance.RemovePageAsync(_loadingPage, false);
                _loadingPage = null;
            });
        }
    }
}
