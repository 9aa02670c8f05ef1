/*
 * Wraps the mobile-manager notification endpoints on RESTService. It fetches a notification, or
 * its extra data, by Guid placed in the route. It posts a JSON parameter object to get content
 * details and registers a device push token as form fields. GetContent calls any route on any
 * server given by the caller. Each method returns the ServiceResponse as it is, so callers check
 * Success themselves.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Models.Manager;
using Eldavel.Mobile.Shared.Models.Manager.ApiModel;
using Eldavel.Mobile.Shared.Models.TM;

namespace Eldavel.Mobile.Shared.Api
{
    public static class NotificationService
    {
        private const string WEBMETHOD_GETNOTIFICATIONADDITIONALDATA = "api/mobilemanager/getnotificationadditionaldata/{0}";
        private const string WEBMETHOD_GETNOTIFICATION = "api/mobilemanager/getnotification/{0}";
        private const string WEBMETHOD_GETNOTIFICATIONCONTENTDETAILS = "api/mobilemanager/getnotificationcontentdetails";
        private const string WEBMETHOD_ADDAPPNOTIFICATIONTOKEN = "api/mobilemanager/addappnotificationtoken";

        public static async Task<ServiceResponse<string>> GetNotificationAdditionaldata(Guid NotificationId)
        {
            // The Guid is inserted into the route through the string's Format extension.
            return await RESTService.CallAsync<string>(RequestType.GET,
                WEBMETHOD_GETNOTIFICATIONADDITIONALDATA.Format(NotificationId));
        }

        public static async Task<ServiceResponse<NotificationContentInfo>> GetNotificationContentDetails(NotificationContentInfoParam notificationContentInfoParam)
        {
            // Sent as a UTF-8 JSON body, unlike the token registration below, which sends form
            // fields.
            var requestContent = new StringContent(notificationContentInfoParam.ConvertToJson(), Encoding.UTF8, Constants.WEB_CONTENTTYPE_JSON);
            return await RESTService.CallAsync<NotificationContentInfo>(RequestType.POST,
                    WEBMETHOD_GETNOTIFICATIONCONTENTDETAILS, requestContent);
        }

        public static async Task<ServiceResponse<string>> GetContent(string webMethod, string server)
        {
            // Passing server sends the call to that host instead of the default API server.
            return await RESTService.CallAsync<string>(RequestType.GET, webMethod, server: server);
        }

        public static async Task<ServiceResponse<int>> AddAppNotificationToken(App_NotificationToken notificationToken)
        {
            var requestContent = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("NotificationToken", notificationToken.Token),
                new KeyValuePair<string, string>("CreatedDatetime", notificationToken.CreatedDatetime.ToDateTimeString(Constants.FORMAT_DATETIMESYNC)),
                new KeyValuePair<string, string>("DeviceOs", notificationToken.DeviceOs),
                new KeyValuePair<string, string>("DeviceVersion", notificationToken.DeviceVersion),
                new KeyValuePair<string, string>("DeviceName", notificationToken.DeviceName),
            });

            // The server's reply is read as an int.
            return await RESTService.CallAsync<int>(RequestType.POST, WEBMETHOD_ADDAPPNOTIFICATIONTOKEN, requestContent);
        }

        public static async Task<ServiceResponse<NotificationServiceModel>> GetNotification(Guid id)
        {
            return await RESTService.CallAsync<NotificationServiceModel>(RequestType.GET, WEBMETHOD_GETNOTIFICATION.Format(id));
        }
    }
}
