using Android.App;
using Android.Content;
using Android.Widget;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using LIMS.Droid.DependencyClasses;
using Xamarin.Forms;

[assembly: Dependency(typeof(NotificationHelper))]
namespace LIMS.Droid.DependencyClasses
{
    /// <summary>
    /// Status-bar notifications of the sync and the app's toast alerts.
    /// </summary>
    public class NotificationHelper : INotification
    {
        private static NotificationManager Manager =>
            (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);

        /// <summary>
        /// The ongoing notice while a sync runs; cancelled by id when it ends.
        /// </summary>
        public void SyncNotification(int id, string text, string title)
        {
            Manager.Notify(id, new Notification.Builder(Android.App.Application.Context)
                .SetContentTitle(title)
                .SetContentText(text ?? "Synchronising...")
                .SetOngoing(true)
                .Build());
        }

        public void ShowNotification(int id, string title, string text)
        {
            Manager.Notify(id, new Notification.Builder(Android.App.Application.Context)
                .SetContentTitle(title)
                .SetContentText(text)
                .SetAutoCancel(true)
                .Build());
        }

        public void CancelNotification(int id)
        {
            Manager.Cancel(id);
        }

        public void CancelAllNotification()
        {
            Manager.CancelAll();
        }

        /// <summary>
        /// A toast; TShort shows briefly, the others long.
        /// </summary>
        public void Alert(string message, TSpan duration)
        {
            Toast.MakeText(Android.App.Application.Context, message, duration == TSpan.TShort ? ToastLength.Short : ToastLength.Long).Show();
        }
    }
}
