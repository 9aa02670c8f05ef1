/*
 * Runs both halves of incident sync against AppSettings.SyncTaskService, blocking on each task.
 * DownloadSync fetches everything changed since the stored last sync date, inserts it locally and
 * advances that date to the server's value. UploadSync sends each pending upload item. It deletes
 * the item's local data and files once the server accepts it or returns one of two final error
 * codes.
 */
using System;
using System.Globalization;
using System.Linq;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.IncidentManager.Sync;
using Eldavel.Mobile.Shared.Network;
using Eldavel.Mobile.Shared.Sync;

namespace Eldavel.Mobile.Shared.Api.IncidentManager
{
    public class IMSync : ISyncServiceBase
    {
        #region Constants
        /// <summary>
        /// These two server codes are treated as final, like a success: the item is deleted locally
        /// instead of being retried.
        /// </summary>
        private const int RESULT_NOPERMISSION = 15253;
        private const int RESULT_ALREADYCOMPLETE = 15251;
        private const string CLASSNAME = "IMSync";
        #endregion

        /// <summary>
        /// Returns true only when new data was stored and notifications are enabled. An empty
        /// download or a failure returns false.
        /// </summary>
        public bool DownloadSync(int? currentItemId)
        {
            var completed = false;
            var lastSyncDate = AppSettings.SyncSettings.LastSyncDateFormatted;
            var taskIds = new int[0];
            Logger.LogInfo(CLASSNAME, "DownloadSync", "Downloading data from server", lastSyncDate);
            var taskResponse = AppSettings.SyncTaskService
                .GetLatestTasksAsync(lastSyncDate, taskIds)
                ?.Result;

            Logger.LogDebug(CLASSNAME, "DownloadSync", "Download complete", lastSyncDate, taskResponse?.Result?.ToJson());

            if (taskResponse != null && taskResponse.Success)
            {
                // The service returns object-typed results, so the IMDownloadData is recovered by
                // a cast.
                var downloadData = taskResponse.Result as IMDownloadData;

                if (downloadData.HasData())
                {
                    Logger.LogInfo(CLASSNAME, "DownloadSync", "New data downloaded");
                    IMSyncData.InsertDownloadedData(downloadData);

                    if (AppSettings.SyncSettings.NotificationsEnabled)
                    {
                        completed = true;
                    }
                }
                else
                {
                    Logger.LogInfo(CLASSNAME, "DownloadSync", "No data to download");
                }

                // The date is advanced even when nothing new arrived. The server string must be
                // day-first with a 24-hour time; otherwise ParseExact throws a FormatException and
                // the stored date is not changed.
                AppSettings.SyncSettings.LastSyncDate = DateTime.ParseExact(
                    downloadData.LastSyncDate, "dd/MM/yyyy HH:mm:ss",
                    CultureInfo.InvariantCulture);
                SyncSettings.Save(AppSettings.SyncSettings);
            }
            else
            {
                // Throws only when the reply was not OK (a null response included) and the device
                // has no internet access. Any other failure is just logged and returns false.
                if (taskResponse?.HttpStatusCode != Constants.HTTPSTATUSCODE_OK && !AppSettings.SyncSettings.HasInternetAccess)
                    throw new SyncConnectionException("Loss in internet connectivity", AppSettings.SyncSettings.GetNetworkState());

                Logger.LogError(CLASSNAME, "DownloadSync", "Problem downloading from server", taskResponse);
            }

            return completed;
        }

        public void UploadSync(int? currentItemId)
        {
            Logger.LogInfo(CLASSNAME, "UploadSync", "Uploading data to server");

            var uploadData = AppSettings.SyncData.UploadItems;

            if (!uploadData.Any())
            {
                Logger.LogInfo(CLASSNAME, "UploadSync", "No data to upload");
                return;
            }

            foreach (UploadIMItem item in uploadData)
            {
                // Checked before each item and outside the try, so a loss of connectivity stops
                // the remaining items and the exception reaches the caller.
                if (!AppSettings.SyncSettings.HasInternetAccess)
                    throw new SyncConnectionException("Loss in internet connectivity", NetworkState.NoNetwork);

                try
                {
                    Logger.LogDebug(CLASSNAME, "UploadSync", "Uploading", item);

                    // Skips the item that is currently open, leaving it for a later sync.
                    if (SyncService.Instance.CurrentItemId == item.IncidentID)
                        continue;

                    var syncResponse = AppSettings.SyncTaskService
                        .SendCompletedTaskAsync(item).Result;

                    Logger.LogDebug(CLASSNAME, "UploadSync", "Upload complete", syncResponse);

                    if (syncResponse.Success || syncResponse.ErrorCode == RESULT_NOPERMISSION || syncResponse.ErrorCode == RESULT_ALREADYCOMPLETE)
                    {
                        // Checked again after the upload, so an item that became current in the
                        // meantime keeps its local data.
                        if (SyncService.Instance.CurrentItemId == null || SyncService.Instance.CurrentItemId.ToInt32() != item.IncidentID)
                        {
                            Logger.LogInfo(CLASSNAME, "UploadSync", "Data uploaded successfully, clearing local data");

                            Logger.MessageTaskLogger(LogLevel.Error, CLASSNAME, "UploadSync", item.IncidentID,
                                $"ErrorCode : {syncResponse.ErrorCode}_{item.ToJson()}");

                            IMSyncData.DeleteUploadItemData(item.IncidentID);
                            IMSyncData.DeleteAssociatedFiles(item);
                        }
                    }
                }
                catch (Exception ex) when (ex != null)
                {
                    // An error on one item, including a failed task rethrown by .Result, is logged
                    // and the loop moves on to the next item.
                    Logger.LogException(CLASSNAME, "UploadSync", "Error during upload", ex, ex.Message);
                }
            }
        }
    }
}
