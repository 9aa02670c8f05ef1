/*
 * Backs the sync settings page: it shows the last sync time and a status label, enables or
 * disables the sync button, and stores the auto/manual and Wi-Fi-only choices in
 * AppSettings.SyncSettings. The shared SyncService drives the page through its Started, Completed
 * and NotAllowed events. The static LoadDataAction lets SyncPopupViewModel re-run
 * InitializeControls on the newest page model after the popup closes. Tapping sync only opens the
 * popup and disables the button; the popup's view model starts the sync, and either a sync event
 * or that reload enables the button again.
 */
using System;
using System.Windows.Input;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Network;
using Eldavel.Mobile.Shared.Sync;
using LIMS.Views.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace LIMS.ViewModels
{
    public class SyncPageViewModel : BaseViewModel
    {
        #region Declarations

        /// <summary>
        /// Holds one of the LABEL_STATUS constants and is set in this class only through
        /// SetSyncStatus.
        /// </summary>
        private string _syncStatus;
        private string _lastSyncTime;
        /// <summary>
        /// Bound to the sync button. It is false while the popup is open or a sync runs.
        /// </summary>
        private bool _isSyncEnable;
        private bool _isAutoSync;
        private bool _isWifiSwitchOnly;
        /// <summary>
        /// Radio images for the two sync modes; the IsAutoSync setter keeps exactly one of them
        /// checked.
        /// </summary>
        private ImageSource _syncAuto;
        private ImageSource _syncManual;
        #endregion

        #region Properties
        public string SyncStatus
        {
            get
            {
                return _syncStatus;
            }
            set
            {
                if (_syncStatus == value)
                {
                    return;
                }
                _syncStatus = value;
                OnPropertyChanged(nameof(SyncStatus));
            }
        }
        public string LastSyncTime
        {
            get
            {
                return _lastSyncTime;
            }
            set
            {
                if (_lastSyncTime == value)
                {
                    return;
                }
                _lastSyncTime = value;
                OnPropertyChanged(nameof(LastSyncTime));
            }
        }

        public bool IsSyncEnable
        {
            get
            {
                return _isSyncEnable;
            }
            set
            {
                if (_isSyncEnable == value)
                {
                    return;
                }
                _isSyncEnable = value;
                OnPropertyChanged(nameof(IsSyncEnable));
            }
        }
        public bool IsWifiSwitchOnly
        {
            get
            {
                return _isWifiSwitchOnly;
            }
            set
            {
                // The guard also stops SaveChanges from running when nothing changed, e.g.
                // InitializeControls loading false into a field that is already false.
                if (_isWifiSwitchOnly == value)
                    return;

                _isWifiSwitchOnly = value;
                OnPropertyChanged(nameof(IsWifiSwitchOnly));
                // Each real change is stored at once, together with the current IsAutoSync.
                SaveChanges();
            }
        }
        public bool IsAutoSync
        {
            get { return _isAutoSync; }
            set
            {
                // There is no equality check here, so setting the same value still reassigns both
                // images and raises their change notifications.
                _isAutoSync = value;
                if(value)
                {
                    // Strings convert implicitly to file image sources. True gives SyncAuto
                    // checked.png and SyncManual unchecked.png; false gives the reverse.
                    SyncAuto = "checked.png";
                    SyncManual = "unchecked.png";
                }
                else
                {
                    SyncAuto = "unchecked.png";
                    SyncManual = "checked.png";
                }
            }
        }
        public ImageSource SyncManual
        {
            get
            {
                return _syncManual;
            }
            set
            {   
                    _syncManual = value;
                    OnPropertyChanged(nameof(SyncManual));
            }
        }
        public ImageSource SyncAuto
        {
            get
            {
                return _syncAuto;
            }
            set
            {
                _syncAuto = value;
                OnPropertyChanged(nameof(SyncAuto));
            }
        }
        public ICommand SyncCommand
        {
            get;
            set;
        }
        public ICommand RadioBtnAutoCommand
        {
            get;
            set;
        }
        public ICommand RadioBtnManualCommand
        {
            get;
            set;
        }
        /// <summary>
        /// Static, so it outlives any one page model. It holds the newest instance's
        /// InitializeControls, and SyncPopupViewModel invokes it to refresh that page after the
        /// popup closes.
        /// </summary>
        public static Action LoadDataAction
        {
            get;
            set;
        }

        #endregion

        #region Constructor
        public SyncPageViewModel()
        {
            try
            {
                SyncCommand = new Command(OnSyncClicked);
                RadioBtnAutoCommand = new Command(OnRadioBtnAutoClicked);
                RadioBtnManualCommand = new Command(OnRadioBtnManualClicked);
                // Drop handlers left by earlier instances so only this one reloads and handles sync
                // events. Without this, each new page model would add another handler.
                if (LoadDataAction?.Target is SyncPageViewModel previous)
                {
                    SyncService.Instance.SyncStarted -= previous.SyncEvent_Started;
                    SyncService.Instance.SyncCompleted -= previous.SyncEvent_Completed;
                    SyncService.Instance.SyncNotAllowed -= previous.SyncEvent_SyncNotAllowed;
                }
                // Clearing before += leaves exactly one handler, this instance's, so the Target
                // check above finds this instance on the next construction.
                if(LoadDataAction != null)
                {
                    LoadDataAction = null;
                }
                LoadDataAction += InitializeControls;
                // Fills the page at once. An exception here is logged and leaves the page in
                // whatever state was reached.
                InitializeControls();
            }
            catch (Exception ex)
            {
                Logger.LogException(nameof(SyncPageViewModel), nameof(SyncPageViewModel), ex.Message, ex, ex.StackTrace);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Also runs through LoadDataAction after the popup closes, so it must be safe to repeat.
        /// It removes this instance's handlers before adding them, which keeps one subscription per
        /// event.
        /// </summary>
        private void InitializeControls()
        {
            // These are defaults; the decision at the end of the method replaces them.
            SetSyncStatus(Constants.LABEL_STATUS_SYNCCOMPLETE);
            IsSyncEnable = true;
            SyncService.Instance.SyncStarted -= SyncEvent_Started;
            SyncService.Instance.SyncCompleted -= SyncEvent_Completed;
            SyncService.Instance.SyncNotAllowed -= SyncEvent_SyncNotAllowed;

            SyncService.Instance.SyncStarted += SyncEvent_Started;
            SyncService.Instance.SyncCompleted += SyncEvent_Completed;
            SyncService.Instance.SyncNotAllowed += SyncEvent_SyncNotAllowed;

            var lastSync = AppSettings.SyncSettings.LastSyncDate;
            var wifiOnly = AppSettings.SyncSettings.WifiOnly;
            // AutoSync is loaded before WifiOnly because that setter may call SaveChanges, which
            // writes IsAutoSync back. The stored value must already be in place, or the default
            // false would be saved.
            IsAutoSync = AppSettings.SyncSettings.AutoSync;
            LastSyncTime = lastSync.HasValue ? lastSync.Value.ToDateTimeString(Constants.FORMAT_DATEDISPLAY) : Constants.LABEL_NONE;
            // On a fresh instance the field is false, so a stored true counts as a change and
            // triggers SaveChanges.
            IsWifiSwitchOnly = wifiOnly;

            bool hasPending = SyncService.Instance.HasPendingUploads();
            // A running sync takes priority over pending uploads, and the button stays disabled
            // until SyncCompleted. Otherwise pending uploads give SYNCREQUIRED and no pending
            // uploads give SYNCCOMPLETE.
            if (SyncService.Instance.IsSynchronizing)
            {
                SetSyncStatus(Constants.LABEL_STATUS_SYNCINPROGRESS);
                IsSyncEnable = false;
            }
            else
                SetSyncStatus(hasPending ? Constants.LABEL_STATUS_SYNCREQUIRED : Constants.LABEL_STATUS_SYNCCOMPLETE);
        }
        /// <summary>
        /// Raised by SyncService when a sync begins. Disabling the button here blocks a second
        /// start from this page.
        /// </summary>
        private void SyncEvent_Started()
        {
            try
            {
                IsSyncEnable = false;
                SetSyncStatus(Constants.LABEL_STATUS_SYNCINPROGRESS);
            }
            catch (Exception ex)
            {
                Logger.LogException(nameof(SyncPageViewModel), nameof(SyncEvent_Started), ex.Message, ex, ex.StackTrace);
            }
        }
        /// <summary>
        /// Shows why the sync did not run, then restores the page as after a completed sync, so the
        /// button is enabled again. While another sync runs, its own completion restores the page.
        /// </summary>
        public void SyncEvent_SyncNotAllowed(bool isSyncing, NetworkState networkState)
        {
            DependencyService.Get<INotification>().Alert(isSyncing ? Constants.ALERT_SYNCRUNNING : Constants.ALERT_CANNOTSYNC, TSpan.TLong);
            if (!isSyncing)
                SyncEvent_Completed();
        }

        /// <summary>
        /// Recomputes the time, button and status the way InitializeControls does, leaving the mode
        /// settings alone. SyncEvent_SyncNotAllowed also calls it when no sync is running.
        /// </summary>
        private void SyncEvent_Completed()
        {
            try
            {
                LastSyncTime = AppSettings.SyncSettings.LastSyncDate == null ? Constants.LABEL_NONE : AppSettings.SyncSettings.LastSyncDate.Value.ToString(Constants.FORMAT_DATEDISPLAY);
                IsSyncEnable = true;
                var hasPending = SyncService.Instance.HasPendingUploads();
                SetSyncStatus(hasPending ? Constants.LABEL_STATUS_SYNCREQUIRED : Constants.LABEL_STATUS_SYNCCOMPLETE);
            }
            catch (Exception ex)
            {
                Logger.LogException(nameof(SyncPageViewModel), nameof(SyncEvent_Completed), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Opens the confirm popup without awaiting it, then disables the button. The popup's
        /// cancel, and a confirm that passes the network checks, both invoke LoadDataAction, whose
        /// InitializeControls enables the button again unless a sync is running.
        /// </summary>
        private void OnSyncClicked(object obj)
        {
            try
            {
                PopupNavigation.Instance.PushAsync(new SyncPopup(), true);
                IsSyncEnable = false;
            }
            catch (Exception ex)
            {
                Logger.LogException(nameof(SyncPageViewModel), nameof(OnSyncClicked), ex.Message, ex, ex.StackTrace);
            }

        }

        /// <summary>
        /// Sets the mode and stores it; the radio images follow from the IsAutoSync setter.
        /// </summary>
        private void OnRadioBtnAutoClicked(object obj)
        {
            try
            {
                
                IsAutoSync = true;
                SaveChanges();
            }
            catch (Exception ex)
            {
                Logger.LogException(nameof(SyncPageViewModel), nameof(OnRadioBtnAutoClicked), ex.Message, ex, ex.StackTrace);
            }
        }
        private void OnRadioBtnManualClicked(object obj)
        {
            try
            {
                
                IsAutoSync = false;
                    SaveChanges();
            }
            catch (Exception ex)
            {
                Logger.LogException(nameof(SyncPageViewModel), nameof(OnRadioBtnManualClicked), ex.Message, ex, ex.StackTrace);
            }
        }
        /// <summary>
        /// Save changes locally
        /// </summary>
        private void SaveChanges()
        {
            // Copies both choices before a single save. The branch below sets LastSyncDate only
            // while it is still null and no sync runs.
            AppSettings.SyncSettings.AutoSync = IsAutoSync;
            AppSettings.SyncSettings.WifiOnly = IsWifiSwitchOnly;

            if (AppSettings.SyncSettings.LastSyncDate == null && !SyncService.Instance.IsSynchronizing) //first time
                AppSettings.SyncSettings.LastSyncDate = DateTime.Now;//assume all existing records on the server are up to date
            Eldavel.Mobile.Shared.Sync.SyncSettings.Save(AppSettings.SyncSettings);
        }

        /// <summary>
        /// All status changes pass through here; SyncStatus itself skips unchanged values.
        /// </summary>
        private void SetSyncStatus(string status)
        {
            SyncStatus = status;
        }
        #endregion
    }
}
