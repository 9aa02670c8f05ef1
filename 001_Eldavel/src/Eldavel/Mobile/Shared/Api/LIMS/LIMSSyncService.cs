/*
 * Connects the LIMS sync to the server. It downloads by posting the last sync date as a form field
 * and reading the reply as LIMSDownloadData, and uploads each item as a UTF-8 JSON body. The
 * task-count and report members of the interface throw NotSupportedException.
 */
using System;
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Models.LIMS.Sync;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Eldavel.Mobile.Shared.Api.LIMS
{
    public class LIMSSyncService : ISyncService<object, object>
    {
        #region WebAPI methods
        const string WEBMETHOD_GETLATEST = @"api/MobileLIMS/GetLatest";
        const string WEBMETHOD_SENDCOMPLETED = @"api/MobileLIMS/SendCompleted";
        #endregion

        public async Task<ServiceResponse<object>> GetLatestTasksAsync(string lastSyncDate, int[] taskIds)
        {
            // taskIds is ignored, so a null array from LIMSSync is harmless here. Only
            // LastSyncDate is posted.
            var requestContent = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
            {
                    new KeyValuePair<string, string>("LastSyncDate", lastSyncDate),
            });
            var response = await RESTService.CallAsync<LIMSDownloadData>(RequestType.POST, WEBMETHOD_GETLATEST, requestContent);
            return response;
        }

        public async Task<ServiceResponse<object>> SendCompletedTaskAsync(object uploadData)
        {
            // Whatever ConvertToJson produces from the upload object becomes the request body.
            var requestContent = new StringContent(uploadData.ConvertToJson(), Encoding.UTF8, Constants.WEB_CONTENTTYPE_JSON);
            return await RESTService.CallAsync<object>(RequestType.POST, WEBMETHOD_SENDCOMPLETED, requestContent);
        }

        public Task<ServiceResponse<int>> GetNewTaskCountAsync(string lastSyncDate)
        {
            throw new System.NotSupportedException();
        }

        public string GetReportViewAsync(string data)
        {
            throw new System.NotSupportedException();
        }
    }
}
