/*
 * Holds the user's sync preferences and last sync time, and answers network questions through the
 * assigned IDeviceNetwork. Static helpers save the object through SyncSettingData, load the stored
 * copy, or build a fresh default set.
 */
using System;
using Eldavel.Mobile.Shared.Data;
using Eldavel.Mobile.Shared.Extensions;
using Eldavel.Mobile.Shared.Network;

namespace Eldavel.Mobile.Shared.Sync
{
    public class SyncSettings
    {
        #region Constants

        /// <summary>
        /// The seconds and fraction are literal zeros in this pattern, so a time formatted with it
        /// is reported to the minute.
        /// </summary>
        public const string FORMAT_DATETIMESYNC = "yyyy-MM-ddTHH:mm:00.000";

        #endregion Constants

        #region Properties

        public bool AutoSync { get; set; }
        public bool WifiOnly { get; set; }
        public DateTime? LastSyncDate { get; set; }
        public string LastSyncDateFormatted
        {
            get
            {
                // Null whenever LastSyncDate is null, as after Reset.
                return LastSyncDate?.ToDateTimeString(FORMAT_DATETIMESYNC);
            }
        }
        public string LastSync { get; set; }
        public bool NotificationsEnabled { get; set; }
        public int SyncFrequencyMins { get; set; }
        public IDeviceNetwork DeviceNetwork { get; set; }
        public Api.Base.ISyncService<object, object> SyncApiService { get; set; }
        public bool? IsWifiConnection
        {
            get
            {
                // Null when no DeviceNetwork is set.
                return DeviceNetwork?.IsWifiConnected();
            }
        }

        public bool HasInternetAccess
        {
            get
            {
                // Any state other than NoNetwork counts as having access.
                return GetNetworkState() != NetworkState.NoNetwork;
            }
        }

        #endregion Properties

        #region Helper Functions

        public NetworkState GetNetworkState()
        {
            // DeviceNetwork must be assigned before this is called.
            return DeviceNetwork.GetNetworkState();
        }

        #endregion Helper Functions

        #region Static Methods

        public static void Save(SyncSettings settings)
        {
            SyncSettingData.SetSyncSettings(settings);
        }

        public static SyncSettings Reset(SyncSettings settings)
        {
            return Reset(settings, true);
        }

        public static SyncSettings Reset(SyncSettings settings, bool save)
        {
            // Defaults are auto sync every 30 minutes on any network, with notifications on and no
            // last sync date. DeviceNetwork and SyncApiService are left unset for the caller to
            // assign.
            var obj = new SyncSettings
            {
                AutoSync = true,
                WifiOnly = false,
                LastSyncDate = null,
                NotificationsEnabled = true,
                SyncFrequencyMins = 30
            };

            if (save)
                Save(obj);

            return obj;
        }

        public static SyncSettings Load()
        {
            return SyncSettingData.SyncSettings;
        }
        #endregion
    }
}
