/*
 * Holds the calls for manager and e-learning training. Training lists come from the default API
 * server. Course-completion checks and trace uploads go to
 * AppSettings.AppSpecificConfig.ElearningUrl. SendCompletedCourseAsync first probes that server
 * with CanConnect and only then posts the trace with the token as the Authorization header. On any
 * failure it records the token locally through TrainingData.InsertUserCourseStatus and returns
 * false.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Data;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.Manager;
using Eldavel.Mobile.Shared.Models.TM;

namespace Eldavel.Mobile.Shared.Api
{
    public static class ManagerService
    {
        #region WebAPI methods

        private const string WEBMETHOD_MYTRAINING = @"api/mobilemanager/mytraining";
        private const string WEBMETHOD_CANCONNECT = "system/canconnect";
        private const string WEBMETHOD_SENDCOMPLETED = "scorm/trace";
        private const string WEBMETHOD_ISCOURSECOMPLETE = @"training/iscoursecomplete?PersonID={0}&CourseID={1}";

        #endregion

        #region WebAPI calls

        public static async Task<ServiceResponse<IEnumerable<TrainingTable>>> GetMyTrainingAsync()
        {
            var serviceResponse = await RESTService.CallAsync<IEnumerable<TrainingTable>>(RequestType.GET, WEBMETHOD_MYTRAINING);
            return serviceResponse;
        }

        public static async Task<ServiceResponse<bool>> GetIsCourseComplete(int courseId)
        {
            // The query is built from the logged-in user's PersonID and courseId. LocalUser must
            // be set before this is called.
            var serviceResponse = await RESTService.CallAsync<bool>(RequestType.GET, string.Format(WEBMETHOD_ISCOURSECOMPLETE, AppSettings.LocalUser.PersonID, courseId), server: AppSettings.AppSpecificConfig.ElearningUrl);
            return serviceResponse;
        }

        /// <summary>
        /// Probes the e-learning server, not the main API. SystemService.GetCanConnectAsync probes
        /// the main API instead.
        /// </summary>
        private static async Task<ServiceResponse<bool>> CanConnect()
        {
            var serviceResponse = await RESTService.CallAsync<bool>(RequestType.GET, WEBMETHOD_CANCONNECT, server: AppSettings.AppSpecificConfig.ElearningUrl);
            return serviceResponse;
        }

        #endregion

        public static async Task<bool> SendCompletedCourseAsync(Guid token, int courseId, string trace)
        {
            // test Elearning for connection 
            var serviceResponse = await CanConnect();
            // Uses only Result: a failed call whose Result is false takes the offline branch.
            if (serviceResponse.Result)
            {
                var requestContent = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("data", trace),
                });
                // The token is sent as the raw Authorization header value, not with a scheme
                // prefix.
                var uploadResponse = await RESTService.CallAsync<bool>(RequestType.POST, WEBMETHOD_SENDCOMPLETED, requestContent,
                    AppSettings.AppSpecificConfig.ElearningUrl, new Dictionary<string, string> { { Constants.HTTP_HEADER_AUTHORIZATION, token.ToString() } });

                // Either a failed call or a false reply counts as not delivered. Both store the
                // token locally and return false.
                if (!uploadResponse.Success || !uploadResponse.Result)
                {
                    TrainingData.InsertUserCourseStatus(token);
                    return false;
                }
                else
                    return uploadResponse.Success && uploadResponse.Result;
            }
            else
            {
                // The server was unreachable, so the token is stored locally and the trace is not
                // sent.
                TrainingData.InsertUserCourseStatus(token);
                return false;
            }
        }
    }
}
