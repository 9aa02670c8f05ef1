/*
 * Fetches Mobile Manager data for sync. It posts LastSyncDate as a form field and reads the reply
 * as MobileManagerDownloadData. Every other ISyncService member throws NotSupportedException, so
 * this service can only download.
 */
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Models.Manager;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Eldavel.Mobile.Shared.Api
{
    public class ManagerSyncService:ISyncService<object, object>
    {
        #region WebAPI methods
        const string WEBMETHOD_GETLATEST = @"api/MobileManager/GetLatest";
        #endregion
        public async Task<ServiceResponse<object>> GetLatestTasksAsync(string lastSyncDate, int[] taskIds)
        {
            var requestContent = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
            {
                    new KeyValuePair<string, string>("LastSyncDate", lastSyncDate),
            });
            // taskIds is ignored; only the date is sent.
            var response = await RESTService.CallAsync<MobileManagerDownloadData>(RequestType.POST, WEBMETHOD_GETLATEST, requestContent);
            return response;
        }

        public Task<ServiceResponse<int>> GetNewTaskCountAsync(string lastSyncDate)
        {
            throw new System.NotSupportedException();
        }

        public string GetReportViewAsync(string data)
        {
            throw new System.NotSupportedException();
        }

        public Task<ServiceResponse<object>> SendCompletedTaskAsync(object uploadData)
        {
            // Upload is not offered for manager data; a sync loop that calls this gets
            // NotSupportedException.
            throw new System.NotSupportedException();
        }

    }
}
