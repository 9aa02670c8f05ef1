/*
 * Backs the popup that confirms a manual sync. Confirm checks the network against the Wi-Fi-only
 * setting and then starts SyncService, while cancel only closes the popup. Both paths that close
 * the popup then invoke SyncPageViewModel.LoadDataAction, so the sync page, which disabled its
 * button when it opened the popup, reads its state again.
 */
using System;
using System.Windows.Input;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Network;
using Eldavel.Mobile.Shared.Sync;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace LIMS.ViewModels
{
    /// <summary>
    /// Confirm / cancel sync of incomplete jobs to server
    /// </summary>
    public class SyncPopupViewModel : BaseViewModel
    {
        #region Declarations
        /// <summary>
        /// Backing store for Message, declared as a private auto-property rather than a field.
        /// </summary>
        private string _message { get; set; }
        #endregion

        #region Properties
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged(nameof(Message));
                }
            }
        }
        public ICommand AddCommand
        {
            get;
            set;
        }
        public ICommand CancelCommand
        {
            get;
            set;
        }
        #endregion

        #region Constructor
        public SyncPopupViewModel()
        {
            AddCommand = new Command(SubmitJob);
            CancelCommand = new Command(OnCancelClicked);
            Message = Constants.ALERT_DELETEINCOMPLETEJOB;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Closes the popup without awaiting, then refreshes the sync page so its button is enabled
        /// again.
        /// </summary>
        static void OnCancelClicked(object obj)
        {
            try
            {
                PopupNavigation.Instance.PopAsync(true);
                SyncPageViewModel.LoadDataAction?.Invoke();
            }
            catch (Exception)
            {
            }
        }

        private void SubmitJob(object obj)
        {
            // With no network, it shows an alert and returns. The popup stays open and the page's
            // button stays disabled.
            if (AppSettings.SyncSettings.DeviceNetwork.GetNetworkState() == NetworkState.NoNetwork)
            {
                DependencyService.Get<INotification>().Alert(Constants.ALERT_CHECKINTERNETCONNECTIVITY, TSpan.TLong);
                return;
            }
            // When the Wi-Fi-only setting is on, any network state other than WiFi is refused in
            // the same way.
            if (AppSettings.SyncSettings.WifiOnly && AppSettings.SyncSettings.DeviceNetwork.GetNetworkState() != NetworkState.WiFi)
            {
                DependencyService.Get<INotification>().Alert(Constants.ALERT_TURNONWIFI, TSpan.TLong);
                return;
            }
            // The sync starts without being awaited and the task is discarded, so the sync page
            // learns the outcome from SyncService events, not from here.
            _ = SyncService.Instance.RunSynchronizeAsync();
            PopupNavigation.Instance.PopAsync(true);
            SyncPageViewModel.LoadDataAction?.Invoke();
        }
        #endregion
    }
}
