/*
 * Signs the user out, first trying to push any pending uploads to the server. StartAsync checks
 * for pending uploads and either goes straight to ReadyToLogout or, if the sync settings and
 * network allow it, subscribes to the sync service's events, shows the loading page and starts a
 * sync. The sync's outcome then arrives through an event. Completion or a connectivity drop leads
 * to ReadyToLogout, which warns, asks for confirmation or calls LogOff. SyncNotAllowed reports the
 * failure. Every handler detaches all three events, so each sign-out attempt listens only once.
 */
using AppSettings = Eldavel.Mobile.Shared.Forms.Properties.Settings;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Data;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Network;
using Eldavel.Mobile.Shared.Sync;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Eldavel.Mobile.Shared.Forms.Components.Accounts.Views;

namespace Eldavel.Mobile.Shared.Forms.Components.Accounts
{
    public static class SignOut
    {
        /// <summary>
        /// Handed to the confirmation alerts, so confirming runs this action. LogOff casts its
        /// argument to bool, so whatever invokes the action must pass a boxed bool.
        /// </summary>
        public static Action<object> _confirmAction { get; set; }

        /// <summary>
        /// Runs once, when the type is initialized, leaving LogOff as the action's only target.
        /// </summary>
        static SignOut()
        {
            //Action LoggOff
            if (_confirmAction != null)
            {
                _confirmAction = null;
            }
            _confirmAction += LogOff;
        }

        public static async Task StartAsync()
        {
            if (Sync.SyncService.Instance.HasPendingUploads())
            {
                // Unable to Sign Out due to pending uploads.
                if (AppSettings.SyncSettings.AutoSync == false)
                {
                    // With auto-sync off, sign-out is refused until the user syncs by hand.
                    await Alert.ShowAlertAsync(Constants.ALERT_TITLE_YOUMUSTSYNC, Constants.ALERT_SYNCREQUIREDTOLOGOUT);
                    return;
                }

                // AUTO SYNC IS ON.
                if (AppSettings.SyncSettings.WifiOnly == true)
                {
                    // In Wi-Fi-only mode a missing Wi-Fi connection aborts before any event is
                    // attached.
                    if(AppSettings.SyncSettings.DeviceNetwork.IsWifiConnected() == false)
                    {
                        DependencyService.Get<INotification>().Alert(Constants.ALERT_TURNONWIFI, TSpan.TShort);
                        return;
                    }
                }
                else if ((AppSettings.SyncSettings.DeviceNetwork.IsMobileDataEnabled() == false) && (AppSettings.SyncSettings.DeviceNetwork.IsWifiConnected() == false))
                {
                    // Reached only when neither mobile data nor Wi-Fi is available.
                    DependencyService.Get<INotification>().Alert(Constants.ALERT_CANNOTSYNC, TSpan.TShort);
                    return;
                }

				//  Remove events to ensure uniqueness.
				Sync.SyncService.Instance.SyncCompleted -= ReadyToLogout;
				Sync.SyncService.Instance.SyncNotAllowed -= SyncNotAllowed;
				Sync.SyncService.Instance.SyncConnectivityDrop -= ReadyToLogout;

				// Add events.
				Sync.SyncService.Instance.SyncCompleted += ReadyToLogout;
				Sync.SyncService.Instance.SyncNotAllowed += SyncNotAllowed;
				// A connectivity drop also leads to ReadyToLogout, where the status check decides
				// whether sign-out continues.
				Sync.SyncService.Instance.SyncConnectivityDrop += ReadyToLogout;

				// Operation starts here.
				DependencyService.Get<ILoading>().ShowLoadingPage();
                // This call does not sign out by itself; the next step comes from one of the
                // events attached above.
                await Sync.SyncService.Instance.RunSynchronizeAsync(true);
            }
            else
            {
                // No pending uploads, so the sync is skipped and the checks in ReadyToLogout run
                // at once.
                ReadyToLogout();
            }
        }

        /// <summary>
        /// Returns as soon as the lambda is queued. The UI work runs on the main thread whichever
        /// thread raised the sync event.
        /// </summary>
        private static async void ReadyToLogout()
        {
            //Do processing for SignOut event
            Device.BeginInvokeOnMainThread(async () =>
                {
                    // Detaching first stops a later sync event from running this flow a second
                    // time.
                    Sync.SyncService.Instance.SyncCompleted -= ReadyToLogout;
                    Sync.SyncService.Instance.SyncNotAllowed -= SyncNotAllowed;
                    Sync.SyncService.Instance.SyncConnectivityDrop -= ReadyToLogout;
                    // Main code 
                    DependencyService.Get<ILoading>().HideLoadingPage();

                    // A failed or unfinished sync ends the attempt with a warning, and the user
                    // stays signed in.
                    if (Sync.SyncService.Instance.Status != SyncStatus.UpToDate)
                    {
                        await Alert.ShowAlertAsync(Constants.HEADING_WARNING, Constants.ALERT_PROBLEMUPLOADING);
                        return;
                    }

                    // An incomplete audit or local pending uploads each need the user's
                    // confirmation. Confirming calls _confirmAction, so LogOff runs from the alert
                    // instead of from below.
                    if (AppSettings.SyncData.HasIncompleteAudit())
                    {
                        await Alert.ShowConfirmationAlertAsync(Constants.HEADING_WARNING, Constants.ALERT_DELETEINCOMPLETEAUDITCONFORMATION, _confirmAction);
                        return;
                    }

                    if (AppSettings.SyncData.HasPendingUploads())
                    {
                        await Alert.ShowConfirmationAlertAsync(Constants.HEADING_WARNING, Constants.ALERT_WARNUSERSYNCNOTCOMPLETEDCONFORMATION, _confirmAction);
                        return;
                    }

                    // Proceed with Signing Out.
                    LogOff(true);
                });
        }

        /// <summary>
        /// Only true signs out; false does nothing. Order matters: data is cleared before Init sets
        /// up the next logon, and the login page replaces the main page after both.
        /// </summary>
        public static async void LogOff(object obj /* must be object type*/ )
        {
            //Do processing for SignOut event
            if ((bool)obj == true)
            {
                DependencyService.Get<ILoading>().ShowLoadingPage();

                // Main code 
                await DependencyService.Get<IInitialization>().ClearDownAsync();
                DependencyService.Get<INotification>().Alert(Constants.ALERT_SIGNEDOUT, TSpan.TLong );

                // Set up for next logon.
                DependencyService.Get<IInitialization>().Init();

                // Go to login screen.
                Application.Current.MainPage = new LoginPage();

                DependencyService.Get<INotification>().CancelAllNotification();
                DependencyService.Get<ILoading>().HideLoadingPage();
            }
        }

        /// <summary>
        /// Both arguments are ignored. It hides the loading page shown by StartAsync and detaches
        /// all three handlers.
        /// </summary>
        private static void SyncNotAllowed(bool wasSyncingAlready, NetworkState state)
        {
            DependencyService.Get<ILoading>().HideLoadingPage();
            DependencyService.Get<INotification>().Alert(Constants.ALERT_CANNOTSYNC, TSpan.TLong);
            // Remove events.
            Sync.SyncService.Instance.SyncCompleted -= ReadyToLogout;
            Sync.SyncService.Instance.SyncConnectivityDrop -= ReadyToLogout;
            Sync.SyncService.Instance.SyncNotAllowed -= SyncNotAllowed;
        }
    }
}
