/*
 * Reads and writes the single sync-settings row, the one with ID 1. The getter selects the stored
 * date twice, once as LastSync text, and parses that text into LastSyncDate. SetSyncSettings
 * writes every field back, storing booleans as 1 or 0.
 */
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Sync;

namespace Eldavel.Mobile.Shared.Data
{
    public class SyncSettingData
    {
        public static SyncSettings SyncSettings
        {
            get
            {
                var query = @"SELECT AutoSync, WifiOnly, LastSyncDate, LastSyncDate AS LastSync, NotificationsEnabled, SyncFrequencyMins FROM SyncSettings WHERE ID = 1";

                // The row with ID 1 has to exist, because an empty result makes the [0] index
                // throw.
                var settings = DataService.ExecuteQuery<SyncSettings>(query)[0];
                try
                {
                    // Empty text gives a null date. If the text cannot be parsed, the error is
                    // logged and the settings are still returned, with LastSyncDate left as the
                    // query mapped it.
                    settings.LastSyncDate = string.IsNullOrEmpty(settings.LastSync) ? null : System.DateTime.Parse(settings.LastSync);
                }
                catch (System.Exception ex)
                {
                    Logger.LogException(nameof(SyncSettingData), "GetSyncSettings", ex.Message, ex, ex.StackTrace, false, true);
                }
                return settings;
            }
        }

        /// <summary>
        /// The date is written with DateTime.ToString() in the current culture, and the getter
        /// reads it back with DateTime.Parse.
        /// </summary>
        public static void SetSyncSettings(SyncSettings settings)
        {
            var query = @"UPDATE SyncSettings SET
                        AutoSync = {0},
                        WifiOnly = {1},
                        LastSyncDate = {2},
                        NotificationsEnabled = {3},
                        SyncFrequencyMins = {4} WHERE ID = 1;";

            // Booleans are stored as 1/0. A null or MinValue date is written as SQL NULL rather
            // than as a quoted date.
            var args = new object[] {
                settings.AutoSync ? 1 : 0,
                settings.WifiOnly ? 1 : 0,
                settings.LastSyncDate == null || settings.LastSyncDate == System.DateTime.MinValue ? "NULL" : "'" + settings.LastSyncDate.ToString() + "'",
                settings.NotificationsEnabled ? 1 : 0,
                settings.SyncFrequencyMins
            };

            DataService.ExecuteNonQuery(string.Format(query, args));
        }
    }
}
