/*
 * Runs both halves of a LIMS sync through AppSettings.SyncTaskService. DownloadSync asks for
 * everything changed since the stored last sync date, shows any server alert, stores new data
 * through LIMSSyncData and saves the server's sync date. Its return value tells the caller whether
 * a new-task reminder is due. UploadSync posts each pending upload item in turn, reports
 * duplicates through the critical-alert callback and deletes each local item once it is settled.
 * Both methods block on the async service calls with .Result and throw SyncConnectionException
 * when internet access is gone.
 */
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Data.LIMS;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.LIMS.Sync;
using Eldavel.Mobile.Shared.Network;
using Eldavel.Mobile.Shared.Sync;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldavel.Mobile.Shared.Api.LIMS
{
	public class LIMSSync : ISyncServiceBase
	{
		private const string CLASSNAME = "LimsSync";
		private const string LOSSCONNECTIVITY = "Loss in internet connectivity";
		/// <summary>
		/// Server error code that UploadSync handles like a success, so the local item is deleted
		/// and not sent again.
		/// </summary>
		private const int RESULT_NOPERMISSION = 2924;
		/// <summary>
		/// Also handled like a success in UploadSync: the item is deleted locally.
		/// </summary>
		private const int RESULT_ALREADYCOMPLETE = 2922;
		/// <summary>
		/// Download all current new data from the server
		/// </summary>
		public bool DownloadSync(int? currentItemId)
		{
			bool newTaskReminder = false;
			var lastSyncDate = AppSettings.SyncSettings.LastSyncDateFormatted;
			Logger.LogInfo(CLASSNAME, nameof(DownloadSync), "Downloading data from server", lastSyncDate);

			// Blocks on the task. If the service hands back a null task, serviceResponse is null
			// and the failure branch runs.
			var serviceResponse = AppSettings.SyncTaskService.GetLatestTasksAsync(lastSyncDate, null)?.Result;
			Logger.LogDebug(CLASSNAME, nameof(DownloadSync), "Download complete", lastSyncDate, serviceResponse?.Result?.ToJson());

			if (serviceResponse != null && serviceResponse.Success)
			{
				var data = serviceResponse.Result as LIMSDownloadData;

				// The alert is shown once, tracked by IsAlertShowed, unless the server forces it.
				// An empty message is skipped and leaves the flag unset.
				if (data.Alert != null)
				{
					if (!AppSettings.IsAlertShowed || data.Alert.IsForceMessage)
					{
						if (data.Alert.Message.Length > 0)
						{
							AppSettings.IsAlertShowed = true;
							AppSettings.PushCriticalAlert?.Invoke(data.Alert.Message);
						}
					}
				}

				// The reminder flag is set only when data arrived and notifications are enabled.
				// Otherwise the method returns false.
				if (data.HasData())
				{
					Logger.LogInfo(CLASSNAME, nameof(DownloadSync), "New data downloaded");
					LIMSSyncData.InsertDownloadedData(data);

					if (AppSettings.SyncSettings.NotificationsEnabled)
					{
						newTaskReminder = true;
					}
				}
				else
				{
					Logger.LogInfo(CLASSNAME, nameof(DownloadSync), "No data to download");
				}

				// update sync date locally
				AppSettings.SyncSettings.LastSyncDate = DateTime.ParseExact(data.LastSyncDate.Replace('-', '/'),
																	  "dd/MM/yyyy HH:mm:ss",
																	  System.Globalization.CultureInfo.InvariantCulture);
				// Saves the new date even when nothing was downloaded, so the next call asks only
				// for later changes.
				SyncSettings.Save(AppSettings.SyncSettings);
			}
			else
			{
				// A null response also counts as non-OK here. The exception is thrown only when
				// the device reports no internet; any other failure is logged and the method
				// returns false.
				if (serviceResponse?.HttpStatusCode != Constants.HTTPSTATUSCODE_OK && !AppSettings.SyncSettings.HasInternetAccess)
				{
					throw new SyncConnectionException(LOSSCONNECTIVITY, AppSettings.SyncSettings.GetNetworkState());
				}

				Logger.LogError(CLASSNAME, nameof(DownloadSync), "Problem downloading from server", serviceResponse);
			}

			return newTaskReminder;
		}

		/// <summary>
		/// Send all local finished data to the server
		/// </summary>
		public void UploadSync(int? currentItemId)
		{
			Logger.LogInfo(CLASSNAME, nameof(UploadSync), "Uploading data to server");
			// Every entry must be a LIMSUploadData. The foreach cast sits outside the try, so an
			// entry of another type ends the whole upload.
			List<dynamic> PreprocessedSampleList = AppSettings.SyncData.UploadItems;
			if (!PreprocessedSampleList.Any())
			{
				Logger.LogInfo(CLASSNAME, nameof(UploadSync), "No data to upload");
				return;
			}

			foreach (LIMSUploadData preprocessedSample in PreprocessedSampleList)
			{
				// Checked before each item. Items already uploaded have been deleted; the rest
				// stay stored for the next UploadSync.
				if (!AppSettings.SyncSettings.HasInternetAccess)
				{
					throw new SyncConnectionException(LOSSCONNECTIVITY, NetworkState.NoNetwork);
				}

				try
				{
					Logger.LogDebug(CLASSNAME, nameof(UploadSync), "Uploading", preprocessedSample.ToJson());
					var serviceResponse = AppSettings.SyncTaskService.SendCompletedTaskAsync(preprocessedSample).Result;

					// A non-null Result is read as a list of duplicate sample identifiers. For
					// example, ["A1","B2"] shows in the alert as "A1, B2."
					if (serviceResponse.Result != null)
					{
						var list = (((IEnumerable<dynamic>)serviceResponse.Result)?.Cast<object>())?.Select(x => x.ToString())?.ToList();
						Logger.LogDebug(CLASSNAME, nameof(UploadSync), "Duplicate Sample - CocNo:", serviceResponse.Result.ToJson());
						AppSettings.PushCriticalAlert?.Invoke($"The below listed Samples are not saved since its the duplicate record : {System.Environment.NewLine}{string.Join(", ", list)}.");
					}

					Logger.LogDebug(CLASSNAME, nameof(UploadSync), "Upload complete", serviceResponse);

					// Any other outcome leaves the item stored, so the next UploadSync sends it
					// again.
					if (serviceResponse.Success || serviceResponse.ErrorCode == RESULT_NOPERMISSION || serviceResponse.ErrorCode == RESULT_ALREADYCOMPLETE)
					{
						Logger.LogInfo(CLASSNAME, nameof(UploadSync), "Data uploaded successfully, clearing local data");
						LIMSSyncData.DeleteUploadItemData(preprocessedSample);
					}
				}
				catch (Exception e) when (e != null)
				{
					// The error is logged and the loop moves to the next item. This item stays
					// stored; a blocking .Result failure usually arrives as an AggregateException.
					Logger.LogException(CLASSNAME, nameof(UploadSync), "Error during upload", e, e.Message);
				}
			}
		}
	}
}
