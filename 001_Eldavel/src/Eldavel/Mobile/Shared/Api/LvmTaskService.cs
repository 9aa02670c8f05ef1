using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.LMV;

namespace Eldavel.Mobile.Shared.Api
{
    /// <summary>
    /// Monitoring-visit task service. It downloads tasks changed since a date, plus any listed task
    /// ids, as DownloadLvmItems. It also fetches a new-task count, uploads completed tasks as JSON,
    /// and reads a report page from the file viewer server through a blocking HttpWebRequest rather
    /// than RESTService. TMTaskService has the same structure but uses the TaskManager routes.
    /// </summary>
    public class LvmTaskService : ISyncService<object, object>
    {
        #region WebAPI methods
        const string WEBMETHOD_GETLATEST = @"api/task/MonitoringVisit/GetLatest/V1";
        const string WEBMETHOD_GETNEWTASKCOUNT = @"api/task/NewTaskCount/{0}";
        const string WEBMETHOD_SENDCOMPLETED = @"api/task/MonitoringVisit/SendCompleted/V2";
        const string WEB_REPORTJSONPARAM = "report={0}";
        const string WEB_REPORTASSETAUDITORURL = @"Pages/AssetAuditor/Index.aspx";
        #endregion
        public async Task<ServiceResponse<object>> GetLatestTasksAsync(string lastSyncDate, int[] taskIds)
        {
            // A list of pairs is used so the TaskIDs key can repeat. For ids {4,7} the form is
            // LastSyncDate plus TaskIDs=4 and TaskIDs=7.
            var requestContent = new List<KeyValuePair<string, string>>();
            requestContent.Add(new KeyValuePair<string, string>("LastSyncDate", lastSyncDate));
            // taskIds must not be null, or the loop throws before any request is made.
            foreach (var taskId in taskIds)
                requestContent.Add(new KeyValuePair<string, string>("TaskIDs", taskId.ConvertToString()));


            var response = await RESTService.CallAsync<DownloadLvmItems>(RequestType.POST, WEBMETHOD_GETLATEST, new FormUrlEncodedContent(requestContent));
            return response;
        }
        public async Task<ServiceResponse<int>> GetNewTaskCountAsync(string lastSyncDate)
        {
            // The date goes straight into the URL path through string.Format and is not encoded by
            // this method.
            var response = await RESTService.CallAsync<int>(RequestType.GET, string.Format(WEBMETHOD_GETNEWTASKCOUNT, lastSyncDate));
            return response;
        }

        public async Task<ServiceResponse<object>> SendCompletedTaskAsync(object uploadData)
        {
            var requestContent = new StringContent(uploadData.ConvertToJson(), Encoding.UTF8, Constants.WEB_CONTENTTYPE_JSON);
            // The reply is read as bool. The caller gets it through the object-typed
            // ServiceResponse.
            return (await RESTService.CallAsync<bool>(RequestType.POST, WEBMETHOD_SENDCOMPLETED, requestContent));
        }
        /// <summary>
        /// Posts "report=&lt;data&gt;", with data URL-encoded, to the file viewer page. Any
        /// exception returns null rather than propagating.
        /// </summary>
        public string GetReportViewAsync(string data)
        {
            try
            {
                // UrlEncode output is plain ASCII, so the ASCII encoding keeps every byte.
                var bytedata = Encoding.ASCII.GetBytes(string.Format(WEB_REPORTJSONPARAM, WebUtility.UrlEncode(data)));
                // FileViewerUrl must end where the page path can be appended directly, since the
                // two are joined with no separator.
                var request = (HttpWebRequest)WebRequest.Create(AppSettings.FileViewerUrl + WEB_REPORTASSETAUDITORURL);

                request.Method = Constants.WEB_REPORTMETHOD;
                request.ContentType = Constants.WEB_REPORTCONTENTTYPE;

                // The body must be fully written and the stream closed before GetResponse is
                // called.
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(bytedata, 0, bytedata.Length);
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
