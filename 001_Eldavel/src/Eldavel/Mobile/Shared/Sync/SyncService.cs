/*
 * Drives background and manual synchronization through one shared instance. A timer created with
 * the instance fires every SyncFrequencyMins, and RunSynchronizeAsync starts a run on the thread
 * pool. Each run claims the sync under a lock and checks that the server is reachable. It then
 * calls the configured sync wrapper's upload and download in an app-dependent order, publishing
 * progress through Status and the delegate properties. Failures are reported through events
 * instead of being thrown, and SyncCompleted fires at the end of every run that passed the
 * permission check.
 */
using Eldavel.Mobile.Shared.Api;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models;
using Eldavel.Mobile.Shared.Network;
using System;
using System.Threading.Tasks;
using System.Timers;

namespace Eldavel.Mobile.Shared.Sync
{
    /// <summary>
    /// SyncService of Mobile!!
    /// </summary>
    public class SyncService
    {
        #region Constants
        private const string CLASSNAME = "SyncService";
        #endregion Constants

        #region Instance

        /// <summary>
        /// Created on first access to Instance and cleared by Dispose.
        /// </summary>
        private static SyncService _instance;
        private System.Timers.Timer _timer;
        private readonly object _syncGate = new object();

        #endregion Instance

        #region SyncEvents

        public SyncEvent SyncStarted { get; set; }
        public SyncEvent SyncHasNewData { get; set; }
        public SyncEvent SyncFailed { get; set; }
        public SyncEvent SyncMissed { get; set; }
        public SyncEvent SyncConnectivityDrop { get; set; }
        /// <summary>
        /// Receives whether a sync was already running and the current network state when a run is
        /// refused.
        /// </summary>
        public SyncNotAllowed SyncNotAllowed { get; set; }
        public SyncEvent SyncCompleted { get; set; }

        #endregion SyncEvents

        #region Properties

        /// <summary>
        /// Moves through Uploading and Downloading to UpToDate, or ends at NotAllowed,
        /// CannotConnect or Error.
        /// </summary>
        public SyncStatus Status { get; private set; }
        public string LastException { get; private set; }
        public bool IsSynchronizing { get; private set; }

        #endregion Properties

        #region Constructor

        public static SyncService Instance
        {
            get
            {
                return _instance ?? (_instance = new SyncService());
            }
        }

        private SyncService()
        {
            // The interval is read only here, from SyncFrequencyMins scaled by the two constants
            // into the timer's milliseconds. Later changes to the setting therefore reach no timer
            // until a new instance is built.
            _timer = new Timer(AppSettings.SyncSettings.SyncFrequencyMins * Constants.MAGICNUMBER_SIXTY * Constants.MAGICNUMBER_THOUSAND);
            _timer.Elapsed += Timer_Tick;
            // Enabling starts the timer, and Elapsed runs Timer_Tick on a thread-pool thread.
            _timer.Enabled = true;
        }

        #endregion Constructors

        #region Synchronize

        public async Task RunSynchronizeAsync()
        {
            // Defaults to ConfigureAwait(false), so the caller resumes without its captured
            // context.
            await RunSynchronizeAsync(false);
        }

        public async Task RunSynchronizeAsync(bool configureAwait)
        {
            await Task.Run(() =>
            {
                InternalSynchronize();
            }).ConfigureAwait(configureAwait);
        }

        #endregion Synchronize

        #region Cleanup

        public void Dispose()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
            }
            _timer = null;
            // Clearing the singleton makes the next Instance access build a new service with a new
            // timer and no attached handlers.
            _instance = null;
        }

        #endregion Cleanup

        #region Internal Methods

        private void InternalSynchronize()
        {
            // The check and the claim are taken together, so a timer tick and a manual sync
            // cannot both start.
            lock (_syncGate)
            {
                if (!IsAllowedToSync())
                {
                    Status = SyncStatus.NotAllowed;
                    // A refused run raises neither SyncStarted nor SyncCompleted, because it
                    // returns before the try block.
                    SyncNotAllowed?.Invoke(IsSynchronizing, AppSettings.SyncSettings.GetNetworkState());
                    return;
                }
                IsSynchronizing = true;
            }

            try
            {
                // Turning the timer off and on again restarts its interval, so the next tick comes
                // one full period after the run ends.
                _timer.Enabled = false;          // disable timer whilst syncing

                SyncStarted?.Invoke();

                if (CanConnect())
                {
                    // LIMS uploads pending work before downloading, while any other app downloads
                    // first and uploads after.
                    if (AppSettings.App == Apps.LIMS)
                    {
                        Status = SyncStatus.Uploading;
                        AppSettings.SyncWrapper.UploadSync(CurrentItemId);

                        Status = SyncStatus.Downloading;
                        if (AppSettings.SyncWrapper.DownloadSync(CurrentItemId))
                        {
                            SyncHasNewData?.Invoke();
                        }

                        Status = SyncStatus.UpToDate;
                    }
                    else
                    {
                        Status = SyncStatus.Downloading;
                        if (AppSettings.SyncWrapper.DownloadSync(CurrentItemId))
                        {
                            SyncHasNewData?.Invoke();
                        }
                        Status = SyncStatus.Uploading;
                        AppSettings.SyncWrapper.UploadSync(CurrentItemId);

                        Status = SyncStatus.UpToDate;
                    }
                }
                else
                {
                    // An unreachable server sets CannotConnect without raising a failure event.
                    Status = SyncStatus.CannotConnect;
                }
            }
            catch (SyncConnectionException ex)
            {
                Status = SyncStatus.CannotConnect;
                LastException = ex.Message;

                Logger.LogException(CLASSNAME, "InternalSynchronise", "SyncConnectionException during sync", ex, ex.StackTrace);

                SyncConnectivityDrop?.Invoke();
            }
            catch (Exception ex) when (ex != null)
            {
                Status = SyncStatus.Error;
                LastException = ex.Message;

                Logger.LogError(CLASSNAME, "InternalSynchronise", "Exception during sync", ex, ex.StackTrace);

                SyncFailed?.Invoke();

                // With no SyncFailed handler attached, the MSG_REUQESTRESTARTAPPLICATION critical
                // alert is pushed instead.
                if (SyncFailed == null)
                {
                    AppSettings.PushCriticalAlert?.Invoke(Constants.MSG_REUQESTRESTARTAPPLICATION);
                }
            }
            finally
            {
                // Clearing the flag here lets the next run start even after an exception.
                IsSynchronizing = false;
                if (_timer != null)
                    _timer.Enabled = true;      // enable timer, unless disposed meanwhile

                SyncCompleted?.Invoke();
            }
        }

        private void Timer_Tick(object sender, ElapsedEventArgs e)
        {
            // The sync runs synchronously on the timer's thread.
            if (AppSettings.SyncSettings.AutoSync)
            {
                InternalSynchronize();
            }
            else
            {
                if (AppSettings.SyncSettings.NotificationsEnabled && AppSettings.SyncData.HasPendingUploads())
                {
                    SyncMissed?.Invoke();
                }
            }
        }

        private bool IsAllowedToSync()
        {
            if (IsSynchronizing)
            {
                return false;
            }

            if (AppSettings.LocalUser == null)
            {
                return false;
            }

            // WifiOnly blocks the sync unless Wi-Fi is positively reported. A null reading, as
            // when no DeviceNetwork is set, counts as no Wi-Fi.
            if (AppSettings.SyncSettings.WifiOnly && (AppSettings.SyncSettings.IsWifiConnection == null || AppSettings.SyncSettings.IsWifiConnection == false))
            {
                return false;
            }

            if (!AppSettings.SyncSettings.HasInternetAccess)
            {
                return false;
            }

            return true;
        }

        private bool CanConnect()
        {
            // Blocks on the server check and uses only its Success flag.
            return SystemService.GetCanConnectAsync().Result.Success;
        }

        #endregion Internal Methods

        #region Public Methods

        public bool HasPendingUploads()
        {
            return AppSettings.SyncData.HasPendingUploads();
        }

        /// <summary>
        /// Read at each wrapper call, so a change made mid-run reaches the later of the two calls.
        /// </summary>
        public int? CurrentItemId { get; set; }

        #endregion
    }
}
