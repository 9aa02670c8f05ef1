namespace Eldavel.Mobile.Shared.Forms.Interfaces
{
    /// <summary>
    /// Toast-style alerts and the status-bar notifications of the platform.
    /// </summary>
    public interface INotification
    {
        void Alert(string message, TSpan duration);
        void CancelAllNotification();
    }
}
