/*
 * Wraps the server's asset auditor task endpoints for the sync layer. It downloads tasks changed
 * since the last sync, counts new tasks, uploads completed task data as JSON, and posts a report
 * request to a page on the file viewer site. The typed responses from RESTService are returned as
 * ServiceResponse<object> through that class's implicit conversion. As a result,
 * GetLatestTasksAsync yields a DownloadAssetAuditorItems result and SendCompletedTaskAsync a boxed
 * bool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Eldavel.Mobile.Models.Sync;
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Extensions;
using System.Net;

namespace Eldavel.Mobile.Shared.Api
{
    public class AssetAuditorTaskService :  ISyncService<object, object>
    {
        #region Constants

        private const string WEBMETHOD_GETLATEST = "api/task/assetauditor/GetLatest";
        private const string WEBMETHOD_GETNEWTASKCOUNT = "api/task/NewTaskCount/{0}";
        private const string WEBMETHOD_SENDCOMPLETED = "api/task/assetauditor/SendCompleted";

        private const string WEB_REPORTJSONPARAM = "report={0}";
        private const string WEB_REPORTASSETAUDITORURL = "Pages/AssetAuditor/Index.aspx";
        #endregion Constants

        #region Public Methods

        public async Task<ServiceResponse<object>> GetLatestTasksAsync(string lastSyncDate, int[] taskIds)
        {
            // The form repeats the TaskIDs key once per id, so ids 3 and 8 give TaskIDs=3 and
            // TaskIDs=8 after LastSyncDate. An empty array sends only LastSyncDate.
            var parameters = new System.Collections.Generic.List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>("LastSyncDate", lastSyncDate));

            foreach (int item in taskIds)
            {
                parameters.Add(new KeyValuePair<string, string>("TaskIDs", item.ConvertToString()));
            }

            var postData = new FormUrlEncodedContent(parameters);

            return await RESTService.CallAsync<DownloadAssetAuditorItems>(RequestType.POST, WEBMETHOD_GETLATEST, content: postData);
        }

        public async Task<ServiceResponse<int>> GetNewTaskCountAsync(string lastSyncDate)
        {
            return await RESTService.CallAsync<int>(RequestType.GET, string.Format(WEBMETHOD_GETNEWTASKCOUNT, lastSyncDate));
        }

        public async Task<ServiceResponse<object>> SendCompletedTaskAsync(object uploadData)
        {
            var content = new StringContent(uploadData.ConvertToJson(), Encoding.UTF8, Constants.WEB_CONTENTTYPE_JSON);

            // The server's bool reply is converted to an object-typed response on return.
            return await RESTService.CallAsync<bool>(RequestType.POST, WEBMETHOD_SENDCOMPLETED, content: content);
        }

        public string GetReportViewAsync(string data)
        {
            try
            {
                // The data is URL-encoded before it becomes the value of the single report form
                // field. This keeps characters such as & and = inside the value and leaves only
                // ASCII text, which Encoding.ASCII then covers in full.
                byte[] buffer = Encoding.ASCII.GetBytes(string.Format(WEB_REPORTJSONPARAM, WebUtility.UrlEncode(data)));
                //Initialize the Web Request.
                var webRequest = (HttpWebRequest)WebRequest.Create(AppSettings.FileViewerUrl + WEB_REPORTASSETAUDITORURL);
                // The whole body must be written to the request stream before GetResponse is
                // called.
                webRequest.Method = Constants.WEB_REPORTMETHOD;
                webRequest.ContentType = Constants.WEB_REPORTCONTENTTYPE;
                //Get the stream from where the data is to send.
                using (Stream stream = webRequest.GetRequestStream())
                {
                    //Write the data to the stream.
                    stream.Write(buffer, 0, buffer.Length);
                }
                //Get the response from the Web Request.
                var webResponse = (HttpWebResponse)webRequest.GetResponse();
                //Read the response from the WebResponse.
                using (var streamReader = new StreamReader(webResponse.GetResponseStream()))
                {
                    //Return the response body.
                    return streamReader.ReadToEnd();
                }
            }
            catch (System.Exception ex) when (ex != null)
            {
                // Any failure, from building the request through reading the reply, returns null
                // instead of throwing. This includes an HTTP error status, which GetResponse
                // raises as a WebException, so callers must test for null.
                return null;
            }
        }

        #endregion Public Methods
    }
}
