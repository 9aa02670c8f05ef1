/*
 * Implements the incident-manager sync service on top of RESTService. It posts the last sync date
 * to get new data, counts new tasks and posts completed items as JSON. GetReportViewAsync instead
 * posts a report form to the file viewer through HttpWebRequest and returns the page text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Models.IncidentManager.Sync;
using Eldavel.Mobile.Shared.Network;
using Eldavel.Mobile.Shared.Sync;
using Eldavel.Mobile.Shared.Logging;

namespace Eldavel.Mobile.Shared.Api.IncidentManager
{
    public class IMTaskServices : ISyncService<object, object>
    {
        #region Web methods
        private const string WEBMETHOD_GETLATEST = "api/Task/IncidentManager/GetLatest";
        /// <summary>
        /// The date is put into the path without escaping, so it must contain only path-safe
        /// characters.
        /// </summary>
        private const string WEBMETHOD_GETNEWTASKCOUNT = "api/task/NewTaskCount/{0}";
        private const string WEBMETHOD_SENDCOMPLETED = "api/task/IncidentManager/SendCompleted";
        #endregion

        #region WebView
        private const string WEB_REPORTJSONPARAM = "report={0}";
        #endregion
        private const string WEB_REPORTINCIDENTREPORTINGURL = "Pages/IncidentReporting/Index.aspx";

        public async Task<ServiceResponse<object>> GetLatestTasksAsync(string lastSyncDate, int[] taskIds)
        {
            var formContent = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("LastSyncDate", lastSyncDate),
            });

            // Deserialised as IMDownloadData, the type that DownloadSync casts the object result
            // back to.
            return await RESTService.CallAsync<IMDownloadData>(
                RequestType.POST, WEBMETHOD_GETLATEST, formContent);
        }

        public async Task<ServiceResponse<int>> GetNewTaskCountAsync(string lastSyncDate)
        {
            return await RESTService.CallAsync<int>(
                RequestType.GET, string.Format(WEBMETHOD_GETNEWTASKCOUNT, lastSyncDate));
        }

        /// <summary>
        /// Synchronous despite the name: blocks on the request and the response read. The report
        /// text is URL-encoded (UTF-8), so the form body is plain ASCII.
        /// </summary>
        public string GetReportViewAsync(string data)
        {
            byte[] byteArray = Encoding.ASCII.GetBytes(string.Format(WEB_REPORTJSONPARAM, WebUtility.UrlEncode(data)));
            // Joined by plain concatenation, so FileViewerUrl must end with a slash.
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(AppSettings.FileViewerUrl + WEB_REPORTINCIDENTREPORTINGURL);
            webRequest.Method = Constants.WEB_REPORTMETHOD;
            webRequest.ContentType = Constants.WEB_REPORTCONTENTTYPE;

            // The form body is fully written and the stream closed before GetResponse is called.
            using (Stream dataStream = webRequest.GetRequestStream())
            {
                dataStream.Write(byteArray, 0, byteArray.Length);
            }
            // A non-success HTTP status makes GetResponse throw a WebException, which is not
            // caught here.
            HttpWebResponse dataResponse = (HttpWebResponse)webRequest.GetResponse();
            using (StreamReader reader = new StreamReader(dataResponse.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        public async Task<ServiceResponse<object>> SendCompletedTaskAsync(object uploadData)
        {
            // The whole body is the item's ConvertToJson output. IMSync passes one UploadIMItem
            // per call.
            var httpPostData = new StringContent(uploadData.ConvertToJson(), Encoding.UTF8, Constants.WEB_CONTENTTYPE_JSON);
            // The body deserialises as a bool result and is then converted to the object-typed
            // response the sync code expects.
            return await RESTService.CallAsync<bool>(
                RequestType.POST, WEBMETHOD_SENDCOMPLETED, httpPostData);
        }
    }
}
