/*
 * Signs the mobile user in and out against the account web API and fetches the signed-in account.
 * Login posts the credentials as a form and, on success, saves the returned string as the user
 * token through AppSettings. GetLoggedInUserAsync reads the account for the current app and caches
 * it locally along with the password it was given. Every method hands back the RESTService
 * response unchanged, so callers check Success themselves.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Data;
using Eldavel.Mobile.Shared.Encryption;
using Eldavel.Mobile.Shared.Extensions;
using Eldavel.Mobile.Shared.Models;

namespace Eldavel.Mobile.Shared.Api
{
    public static class AccountService
    {
        #region Constants

        private const string WEBMETHOD_MOBILELOGIN = "api/account/mobilelogin/v1";
        private const string WEBMETHOD_MOBILELOGOFF = "api/account/mobilelogoff";
        /// <summary>
        /// {0} is filled with the app name, either LIMS or MANAGER.
        /// </summary>
        private const string WEBMETHOD_GETLOGGEDINUSER = "api/account/getloggedinusermobile/v1/{0}";

        #endregion Constants

        #region Public Methods

        public static async Task<ServiceResponse<string>> MobileLoginAsync(UserLogin userLogin)
        {
            var postData = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("UserName", userLogin.Email),
                new KeyValuePair<string, string>("Password", userLogin.Password),
                new KeyValuePair<string, string>("Application", AppSettings.App == Apps.LIMS ? LoggedApp.LIMS.ToString() : LoggedApp.MANAGER.ToString())
            });

            ServiceResponse<string> response = await RESTService.CallAsync<string>(RequestType.POST, WEBMETHOD_MOBILELOGIN, content: postData);
            // On failure SetUserToken is not called, so no new token is stored.
            if (response.Success)
            {
                // Store the user token
                AppSettings.SetUserToken(response.Result);
            }

            return response;
        }

        public static async Task<ServiceResponse<bool>> MobileLogoffAsync()
        {
            return await RESTService.CallAsync<bool>(RequestType.GET, WEBMETHOD_MOBILELOGOFF);
        }

        public static async Task<ServiceResponse<UserLoginAccount>> GetLoggedInUserAsync(UserLogin userLogin)
        {
            ServiceResponse<UserLoginAccount> response = await RESTService.CallAsync<UserLoginAccount>(RequestType.GET, string.Format(WEBMETHOD_GETLOGGEDINUSER, AppSettings.App == Apps.LIMS ? LoggedApp.LIMS.ToString() : LoggedApp.MANAGER.ToString()));
            if (response.Success)
            {
                UserLoginAccount user = response.Result;
                // The password is kept twice on the account, once encrypted under
                // AppSettings.SaltKey and once as given. Only a successful response is saved, so a
                // failed call never reaches SetLocalUser.
                user.PEncrypted = (new Encryptor()).Encrypt(userLogin.Password, AppSettings.SaltKey);
                user.Password = userLogin.Password;
                AccountData.SetLocalUser(user);
            }

            return response;
        }

        #endregion
    }
}
