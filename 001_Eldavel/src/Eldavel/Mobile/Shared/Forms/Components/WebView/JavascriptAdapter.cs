/*
 * Takes JSON messages posted from a web view's JavaScript and routes each one by its function type
 * to a handler: SCORM trace recording, an alert popup, or a report download. Every handler
 * deserializes the same raw string again into its own typed payload. A SCORM trace is stored
 * locally, and if it reports completion, the result is uploaded with retries through a shared
 * static counter. A report looks up a stored notification and fetches its content on a background
 * thread while a loading page is shown, then passes it to a platform-specific file handler.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

using Eldavel.Mobile.Shared.Models.Manager.JavaScript;
using Newtonsoft.Json;
using Eldavel.Mobile.Shared.Data;
using Eldavel.Mobile.Shared.Data.Manager;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Api;
using Eldavel.Mobile.Shared.Models.Manager;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;

namespace Eldavel.Mobile.Shared.Forms.Components.WebView
{
    public static class JavascriptAdapter
    {
        /// <summary>
        /// Counts upload attempts across calls. It is reset to zero after a successful upload or
        /// after the limit is exhausted, so each completed course starts from zero.
        /// </summary>
        private static int _retryCount;

        /// <summary>
        /// Because this is async void, the catch below is the only place errors are handled.
        /// Malformed JSON or a failing handler is logged and swallowed rather than reaching the
        /// caller.
        /// </summary>
        public static async void DataFromJavascript(string data)
        {
            try
            {
                var functionType = (JavascriptFunctionalTypes)JsonConvert.DeserializeObject<JavascriptDataModelBase>(data).Functiontype;
                // Unknown function type values match no case and are ignored.
                switch (functionType)
                {
                    case JavascriptFunctionalTypes.ScormTrace:
                        await ScormTrace(data);
                        break;
                    case JavascriptFunctionalTypes.AlertPopup:
                        AlertPopup(data);
                        break;
                    case JavascriptFunctionalTypes.Report:
                        await Report(data);
                        break;
                }
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoggerException>().LogErrors("JavascriptAdapter", nameof(DataFromJavascript), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// The course authorization is always upserted as Started and the trace logged before any
        /// completion check. So every trace leaves a local record, even one that never matches.
        /// </summary>
        private static async Task ScormTrace(string data)
        {
            var dataSCORM = JsonConvert.DeserializeObject<JavascriptDataModelBase<ScormTrace>>(data);
            InsertOrUpdateCourseDetails(dataSCORM.Data.Authorization, dataSCORM.Data.CourseId, UserCourseStatus.Started);
            TrainingData.InsertCourseUserLog(new CourseUserLog
            {
                AuthorizationToken = dataSCORM.Data.Authorization,
                Tag = dataSCORM.Data.Trace,
                CreatedDatetime = DateTime.Now
            });

            foreach (var checkString in dataSCORM.Data.SuccessCheckString)
            {
                // Only the first matching check string is acted on, because both branches below
                // return. At that point the trace text itself is parsed as the result JSON.
                if (dataSCORM.Data.Trace.StringContains(checkString))
                {
                    var courseResult = JsonConvert.DeserializeObject<ScormResult>(dataSCORM.Data.Trace);
                    TrainingData.UpdateCourseAuthorization(dataSCORM.Data.Authorization, courseResult.IsPassed ? UserCourseStatus.Passed : UserCourseStatus.Failed);
                    TrainingData.CourseCompleted(dataSCORM.Data.CourseId);

                    // The counter is incremented before each attempt. If the limit is three and
                    // all three uploads fail, the counter ends at three and the loop exits.
                    while (_retryCount < Constants.MAGICNUMBER_THREE)
                    {
                        _retryCount++;
                        if (await UpdateUserTraceAsync(dataSCORM.Data))
                        {
                            _retryCount = 0;
                            return;
                        }
                    }

                    // Reaching the limit means no attempt succeeded. The user gets a long
                    // notification, and the counter is cleared for later traces.
                    if (_retryCount == Constants.MAGICNUMBER_THREE)
                    {
                        DependencyService.Get<INotification>().Alert(Constants.ERR_UPLOADCOMPLETECOURSE, TSpan.TLong);
                        _retryCount = 0;
                    }
                    return;
                }
            }
        }

        private static void AlertPopup(string data)
        {
            var scriptAlert = JsonConvert.DeserializeObject<JavascriptDataModelBase<ScriptAlertBase>>(data);
            // Not awaited: the alert is shown, and the page's back action is passed as its
            // callback.
            Alert.ShowAlertAsync(scriptAlert.Data.Title, scriptAlert.Data.Message, WebViewPage.BackAction);
        }

        private static async Task Report(string data)
        {
            var dataReport = JsonConvert.DeserializeObject<JavascriptDataModelBase<Download>>(data);
            var notificationId = dataReport.Data.NotificationId;
            var notification = NotificationData.NotificationDetail(notificationId);
            // Marks the stored notification as a report before downloading. Its key-value pairs
            // supply the URL, the server and the title.
            notification.AdditionalNotificationTypeId = NotificationType.Report;

            await DownloadFileAsync(notification);
        }

        /// <summary>
        /// Returns true when the server already has the course marked complete. Otherwise it
        /// returns the result of sending the trace. A failed status query also leads to a send.
        /// </summary>
        private static async Task<bool> UpdateUserTraceAsync(ScormTrace data)
        {
            // Check if SCORM already sent to server
            var isCourseCompleted = await ManagerService.GetIsCourseComplete(data.CourseId);

            // If not, send SCORM to server
            if (!isCourseCompleted.Success || !isCourseCompleted.Result)
            {
                return await ManagerService.SendCompletedCourseAsync(data.Authorization, data.CourseId, data.Trace);
            }
            // Reached only when Success and Result are both true, so this yields true.
            return isCourseCompleted.Success && isCourseCompleted.Result;
        }

        private static void InsertOrUpdateCourseDetails(Guid token, int courseId, UserCourseStatus userCourseStatus)
        {
            TrainingData.InsertOrReplaceCourseAuthorization(new CourseAuthorization
            {
                AuthorizationToken = token,
                CourseId = courseId,
                UserCourseStatusId = userCourseStatus,
                CreatedDatetime = DateTime.Now
            });

            // The comparison is case-insensitive after lowercasing, so "Not Started" also matches.
            // A null status gives null through ?. and skips the update.
            var trainingStatus = TrainingData.TrainingStatus(courseId)?.ToLowerInvariant();
            if (trainingStatus == "not started")
            {
                TrainingData.UpdateTrainingStatus(courseId);
            }
        }

        private static async Task DownloadFileAsync(Notification notification)
        {
            string server = null;
            if (notification.AdditionalKeyValuePairs.ContainsKey("SRVTag"))
            {
                server = notification.AdditionalKeyValuePairs["SRVTag"].ReplaceUrl();
            }

            ServiceResponse<string> base64 = null;
            string title = null;

            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Show and hide are both queued to the main thread after the same delay, with
                    // the show queued first.
                    await Task.Delay(Constants.DELAY_FOURHUNDRED);
                    DependencyService.Get<ILoading>().ShowLoadingPage();
                });

                await Task.Run(async () =>
                {
                    base64 = await NotificationService.GetContent(notification.AdditionalKeyValuePairs["Url"].ReplaceUrl(true), server);

                    // Title preference order: PAGE_TITLE, then COURSETITLE, then the
                    // notification's own title.
                    if (notification.AdditionalKeyValuePairs.ContainsKey("PAGE_TITLE"))
                    {
                        title = notification.AdditionalKeyValuePairs["PAGE_TITLE"];
                    }
                    else if (notification.AdditionalKeyValuePairs.ContainsKey("COURSETITLE"))
                    {
                        title = notification.AdditionalKeyValuePairs["COURSETITLE"];
                    }
                    else
                    {
                        title = notification.Title;
                    }
                }).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoggerException>().LogErrors("JavascriptAdapter", nameof(DownloadFileAsync), ex.Message, ex, ex.StackTrace);
            }
            finally
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Task.Delay(Constants.DELAY_FOURHUNDRED);
                    DependencyService.Get<ILoading>().HideLoadingPage();
                });
            }

            if (base64 == null || !base64.Success)
            {
                return;
            }

            if (Device.RuntimePlatform == "Android")
            {
                DependencyService.Get<IFileDialogActivity>().FileDialogActivity(base64.Result, title);
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                // The iOS file name gets "Certificate" appended; for example, the title "Safety"
                // becomes "SafetyCertificate". Platforms other than Android and iOS receive
                // nothing.
                DependencyService.Get<IDownloadFile>().DownloadFile(base64.Result, title + "Certificate");
            }
        }
    }
}
