/*
 * Synchronizes task data with the server using the shared LvmSyncData store and Lvm item types,
 * with its own set of accepted error codes. DownloadSync fetches changes since the saved last sync
 * date, pushes any server alert and drops tasks the server withdrew. It then inserts new data and
 * saves the new sync date. UploadSync sends pending items one by one and deletes each local copy
 * the server accepted. The task named by currentItemId is protected in both directions. A lost
 * connection surfaces as SyncConnectionException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Models.Sync;
using Eldavel.Mobile.Shared.Api;
using Eldavel.Mobile.Shared.Extensions;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.LMV;
using Eldavel.Mobile.Shared.Network;

namespace Eldavel.Mobile.Shared.Sync
{
    public class TMSync : ISyncServiceBase
    {
        #region Constants

        /// <summary>
        /// A reply carrying one of these codes is treated like success, and the item's local data
        /// is purged.
        /// </summary>
        private const int RESULT_NOPERMISSION = 15184;
        private const int RESULT_ALREADYCOMPLETE = 15182;
        private const int RESULT_DUPLICATE = 15185;

        private const string CLASSNAME = "TMSync";

        #endregion Constants

        #region Interface Implementation

        public bool DownloadSync(int? currentItemId)
        {
            bool hasNewData = false;
            string lastSyncDate = AppSettings.SyncSettings.LastSyncDateFormatted;
            // Locally held task ids are sent along, and the reply's RemoveTasks names which of
            // them to delete.
            int[] taskIds = LvmSyncData.GetTaskIds();

            Logger.LogInfo(CLASSNAME, nameof(DownloadSync), "Downloading data from server", lastSyncDate);

            // Blocks on the async call. A null task gives a null response, which is handled as a
            // failed download.
            ServiceResponse<object> response = AppSettings.SyncTaskService.GetLatestTasksAsync(lastSyncDate, taskIds)?.Result;
            Logger.LogDebug(CLASSNAME, nameof(DownloadSync), "Download complete", lastSyncDate, response?.Result?.ToJson());

            if (response != null && response.Success)
            {
                // process and save downloaded data
                var downloadItems = response.Result as DownloadLvmItems;

                // process alerts
                if (downloadItems.Alert != null)
                {
                    // The alert is pushed when none has been shown yet or when the server forces
                    // it. An empty message neither shows nor marks the alert as shown.
                    if (!AppSettings.IsAlertShowed || downloadItems.Alert.IsForceMessage)
                    {
                        if (downloadItems.Alert.Message.Length > 0)
                        {
                            AppSettings.IsAlertShowed = true;
                            AppSettings.PushCriticalAlert?.Invoke(downloadItems.Alert.Message);
                        }
                    }
                }

                // Server-withdrawn tasks are removed before insertion, except the one open as
                // currentItemId.
                RemoveDeletedTasks(downloadItems.RemoveTasks, currentItemId);

                if (downloadItems.HasData())
                {
                    Logger.LogInfo(CLASSNAME, nameof(DownloadSync), "New data downloaded");
                    LvmSyncData.InsertDownloadedData(downloadItems);

                    if (AppSettings.SyncSettings.NotificationsEnabled)
                    {
                        // Reports new data only when notifications are enabled, so a silent
                        // setting suppresses the new-data signal.
                        hasNewData = true;
                    }
                }
                else
                {
                    Logger.LogInfo(CLASSNAME, nameof(DownloadSync), "No data to download");
                }

                // update last sync time
                AppSettings.SyncSettings.LastSyncDate = DateTime.ParseExact(downloadItems.LastSyncDate.Replace('-', '/'), "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                SyncSettings.Save(AppSettings.SyncSettings);
            }
            else
            {
                // Missing or non-OK responses while the device reports no network abort the run as
                // a connection loss. Otherwise the failure is only logged and the sync date is
                // left unchanged, so the next run repeats the same range.
                if (response?.HttpStatusCode != Constants.HTTPSTATUSCODE_OK && !AppSettings.SyncSettings.HasInternetAccess)
                {
                    throw new SyncConnectionException("Loss in internet connectivity", AppSettings.SyncSettings.GetNetworkState());
                }

                Logger.LogError(CLASSNAME, nameof(DownloadSync), "Problem downloading from server", response);
            }

            return hasNewData;
        }

        public void UploadSync(int? currentItemId)
        {
            Logger.LogInfo(CLASSNAME, nameof(UploadSync), "Uploading data to server");

            List<object> uploadData = AppSettings.SyncData.UploadItems;
            if (!uploadData.Any())
            {
                Logger.LogInfo(CLASSNAME, nameof(UploadSync), "No data to upload");
                return;
            }

            foreach (UploadLvmItem item in uploadData)
            {
                // Checked per item, so losing the network mid-loop throws and keeps every
                // remaining item for the next run.
                if (!AppSettings.SyncSettings.HasInternetAccess)
                {
                    throw new SyncConnectionException("Loss in internet connectivity", NetworkState.NoNetwork);
                }

                try
                {
                    Logger.LogDebug(CLASSNAME, nameof(UploadSync), "Uploading", item);
                    // Failures from sending or handling this item are logged and the next item is
                    // tried, leaving this one pending.
                    ServiceResponse<object> response = AppSettings.SyncTaskService.SendCompletedTaskAsync(item).Result;
                    Logger.LogDebug(CLASSNAME, nameof(UploadSync), "Upload complete", response);

                    // handle Results
                    if (response.Success || response.ErrorCode == RESULT_NOPERMISSION || response.ErrorCode == RESULT_ALREADYCOMPLETE || response.ErrorCode == RESULT_DUPLICATE)
                    {
                        // Skips the purge when currentItemId matches the item's task id or one of
                        // its associated task ids. A null currentItemId purges every accepted
                        // item.
                        if (!(currentItemId.HasValue && (item?.Task?.TaskID == currentItemId || (item?.Task?.AssociatedTasks?.Any(x => x.TaskID == currentItemId) ?? false))))
                        {
                            Logger.LogInfo(CLASSNAME, nameof(UploadSync), "Data uploaded successfully, clearing local data");
                            Logger.MessageTaskLogger(LogLevel.Info, CLASSNAME, nameof(UploadSync), item?.Task?.TaskID ?? 0, "ErrorCode : " + response.ErrorCode + "_" + item.ToJson());

                            // purge data from db
                            LvmSyncData.DeleteUploadItemData(item);
                            LvmSyncData.DeleteAssociatedFiles(item);
                        }
                        else
                        {
                            // continue next item , skip any latest update meanwhile
                            continue;
                        }
                    }
                }
                catch (Exception ex) when (ex != null)
                {
                    Logger.LogException(CLASSNAME, nameof(UploadSync), "Error during upload", ex, ex.Message);
                }
            }
        }

        #endregion Interface Implementation

        #region Utils

        private static void RemoveDeletedTasks(int[] taskIds, int? currentTaskId)
        {
            if (taskIds == null || taskIds.Length == 0)
            {
                return;
            }

            Logger.LogInfo(CLASSNAME, nameof(RemoveDeletedTasks), "Tasks to be removed", taskIds);

            if (currentTaskId.HasValue)
            {
                // Example: taskIds {12, 15} with currentTaskId 15 gives index 1. The RemoveAt
                // extension then returns {12}, which replaces the array.
                int selectedIndex = Array.IndexOf(taskIds, currentTaskId.ToInt32());
                if (selectedIndex >= 0)
                    taskIds = taskIds.RemoveAt(selectedIndex);
            }

            foreach (int taskId in taskIds)
            {
                // Deletes the pending upload item's data and files when one exists, otherwise
                // deletes the task's data by id.
                object item = AppSettings.SyncData.GetUploadItem(taskId);
                if (item != null)
                {
                    UploadLvmItem tm = (UploadLvmItem)item;
                    LvmSyncData.DeleteUploadItemData(tm);
                    LvmSyncData.DeleteAssociatedFiles(tm);
                }
                else
                {
                    LvmSyncData.DeleteUploadItemData(taskId);
                }
            }
        }

        #endregion Utils
    }
}
