namespace Eldavel.Mobile.Shared.Forms.Interfaces
{
    /// <summary>
    /// Shows and hides the shared LoadingView above the current page; callable from any thread.
    /// </summary>
    public interface ILoading
    {
        void ShowLoadingPage();
        void HideLoadingPage();
    }
}
