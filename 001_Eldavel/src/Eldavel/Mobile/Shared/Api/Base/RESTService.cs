/*
 * Sends HTTP requests to the API and turns each reply or failure into a ServiceResponse<T>.
 * CallAsync builds a new HttpClient for every call, with the API key, the stored auth cookie and
 * any extra headers, and then picks the verb from RequestType. A 401 triggers a re-login with the
 * stored local user and then a retry of the same call. The retries are capped by a counter that
 * all calls share. BuildContentResponse deserialises the body unless it looks like an HTML page.
 * After a successful call to the default API server, it stores the first cookie received as the
 * auth cookie for later calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared.Models;
using Newtonsoft.Json;

namespace Eldavel.Mobile.Shared.Api.Base
{
    public static class RESTService
    {
        /// <summary>
        /// This counter is shared by every call, not kept per request. It counts consecutive 401
        /// re-login attempts and is reset to 0 whenever a call does not take the retry path.
        /// </summary>
        private static int _retryCount = 0;

        #region Constants
        /// <summary>
        /// Applied through HttpClient.Timeout. A request that runs past it throws
        /// TaskCanceledException, which CallAsync turns into an error response.
        /// </summary>
        private const int WEBTIMEOUTSECONDS = 180;

        private const string WEBMETHOD_MOBILELOGIN = "api/account/mobilelogin/v1";

        private const string RESPONSE_TYPE = "application/json";

        private const string HEADER_APIKEY = "X-ACL-Key";
        private const string HEADER_USERAGENT_KEY = "User-Agent";
        private const string HEADER_USERAGENT_VALUE = "Mobile App";

        private const string DOCTYPE = "<!DOCTYPE";
        private const string FIELD_MLIST = "m_list";
        private const string FIELD_MDOMAIN = "m_domainTable";
        private const char FORWARDSLASH = '/';

        /// <summary>
        /// Matched as an exact substring, so a body written as "success": true (with a space) does
        /// not match, and only the DOCTYPE test decides.
        /// </summary>
        private const string SUCCESSWITHTRUE = @"""success"":true";
        #endregion

        public static async Task<ServiceResponse<T>> CallAsync<T>(
            RequestType type, string webMethod, HttpContent content = null,
            string server = null, IDictionary<string, string> optionalHeaders = null)
        {
            // Reported in the error response if an exception is thrown before any response
            // arrives. Once a response arrives, it holds the real status.
            HttpStatusCode code = HttpStatusCode.Created;

            var cancellationToken = new CancellationToken();
            // A null server means the configured API URL. Only requests against that URL can
            // replace the stored auth cookie.
            string serverUrl = server ?? AppSettings.AppSpecificConfig.ApiUrl;
            try
            {
                var handler = new HttpClientHandler()
                {
                    CookieContainer = new CookieContainer(),
                };

                // Replays the cookie saved by an earlier successful call on this request.
                if (AppSettings.AuthCookie != null)
                    handler.CookieContainer.Add(AppSettings.AuthCookie);

                using (HttpClient client = new HttpClient(handler))
                {
                    client.DefaultRequestHeaders.Add(HEADER_APIKEY, AppSettings.ApiKey);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(RESPONSE_TYPE));
                    client.DefaultRequestHeaders.Add(HEADER_USERAGENT_KEY, HEADER_USERAGENT_VALUE);
                    client.Timeout = TimeSpan.FromSeconds(WEBTIMEOUTSECONDS);

                    if (optionalHeaders != null)
                    {
                        foreach (var header in optionalHeaders)
                        {
                            // The whole header value becomes the scheme of the Authorization
                            // header, with no separate parameter.
                            if (header.Key == Constants.HTTP_HEADER_AUTHORIZATION)
                                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(header.Value);
                            else
                                client.DefaultRequestHeaders.Add(header.Key, header.Value);
                        }
                    }

                    HttpResponseMessage response;
                    switch (type)
                    {
                        case RequestType.POST:
                            response = await client.PostAsync(GetMethodUrl(webMethod, serverUrl), content, cancellationToken);
                            break;
                        case RequestType.PUT:
                            response = await client.PutAsync(GetMethodUrl(webMethod, serverUrl), content, cancellationToken);
                            break;
                        case RequestType.DELETE:
                            response = await client.DeleteAsync(GetMethodUrl(webMethod, serverUrl), cancellationToken);
                            break;
                        case RequestType.GET:
                        default:
                            response = await client.GetAsync(GetMethodUrl(webMethod, serverUrl), cancellationToken);
                            break;
                    }
                    code = response.StatusCode;

                    // Re-logs in at most three times in a row. Trace against a server that keeps
                    // answering 401: successive calls raise the counter to 1, 2 and 3. The fourth
                    // call fails the count test, takes the else branch, resets the counter to 0
                    // and returns its 401 response. The login method is excluded, so a 401 from
                    // login is returned directly.
                    if (response.StatusCode == HttpStatusCode.Unauthorized &&
                        AppSettings.LocalUser != null && webMethod != WEBMETHOD_MOBILELOGIN &&
                        _retryCount < 3)
                    {
                        _retryCount += 1;
                        var loginResponse = await AccountService.MobileLoginAsync(new UserLogin
                        {
                            Email = AppSettings.LocalUser.Email,
                            Password = AppSettings.LocalUser.Password,
                        });

                        // If the login fails, the original 401 response falls through to
                        // BuildContentResponse.
                        if (loginResponse.Success)
                            return await CallAsync<T>(type, webMethod, content, server, optionalHeaders);
                    }
                    else
                    {
                        _retryCount = 0;
                    }
                    return BuildContentResponse<T>(handler, response, serverUrl);
                }
            }
            catch (WebException ex)
            {
                return BuildErrorResponse<T>(ex, code);
            }
            catch (TaskCanceledException ex)
            {
                return BuildErrorResponse<T>(ex, code);
            }
            catch (Exception ex)
            {
                return BuildErrorResponse<T>(ex, code);
            }
        }

        /// <summary>
        /// Collects the cookies the handler received by reading the container's non-public fields
        /// named in the constants. These are a domain table whose values each hold a sorted list of
        /// CookieCollections. Results are yielded lazily, so each enumeration walks the fields
        /// again.
        /// </summary>
        private static IEnumerable<Cookie> GetAllCookies(CookieContainer c)
        {
            Hashtable table = (Hashtable)c.GetType().GetField(FIELD_MDOMAIN, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c);

            foreach (DictionaryEntry element in table)
            {
                SortedList list = (SortedList)element.Value.GetType().GetField(FIELD_MLIST, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(element.Value);

                foreach (DictionaryEntry e in list)
                {
                    CookieCollection cl = (CookieCollection)e.Value;

                    foreach (Cookie fc in cl)
                        yield return fc;
                }
            }
        }

        /// <summary>
        /// Joins the parts with no separator, so serverUrl must end with a slash. One leading slash
        /// on the method is dropped so the slash is not doubled. For example, server "base/" and
        /// method "/api/x" give "base/api/x". An empty method gives null.
        /// </summary>
        private static string GetMethodUrl(string webMethod, string serverUrl)
        {
            if (string.IsNullOrEmpty(webMethod))
                return null;
            if (webMethod[0] == FORWARDSLASH)
                webMethod = webMethod.Remove(0, 1);
            return $"{serverUrl}{webMethod}";
        }

        private static ServiceResponse<T> BuildErrorResponse<T>(Exception ex, HttpStatusCode code)
        {
            return new ServiceResponse<T>
            {
                Error = ex,
                Message = ex.Message,
                ErrorCode = -1,
                HttpStatus = code,
            };
        }

        private static ServiceResponse<T> BuildContentResponse<T>(HttpClientHandler handler, HttpResponseMessage response, string server)
        {
            string responseString = response.Content.ReadAsStringAsync().Result;

            // A body containing "<!DOCTYPE" is taken for an HTML page and is not parsed, unless it
            // also contains the success marker.
            if (responseString != null && (responseString.Contains(SUCCESSWITHTRUE) || !responseString.Contains(DOCTYPE)))
            {
                var serviceResponse = JsonConvert.DeserializeObject<ServiceResponse<T>>(responseString);

                // The cookie is only taken from replies of the default API server, so calls to
                // another server never replace it.
                if (serviceResponse.Success && AppSettings.AppSpecificConfig.ApiUrl == server)
                {
                    var cookies = GetAllCookies(handler.CookieContainer)?.ToList();
                    // Keeps the first cookie in enumeration order, or clears the stored cookie
                    // when none were received.
                    AppSettings.AuthCookie = cookies != null && cookies.Any() ? GetAllCookies(handler.CookieContainer).ToList()[0] : null;
                }
                // Set after deserialisation, so the real HTTP status overrides whatever the body
                // held.
                serviceResponse.HttpStatusCode = (int)response.StatusCode;
                serviceResponse.HttpStatus = response.StatusCode;

                return serviceResponse;
            }

            // ErrorCode -2, unlike the -1 set for exceptions, means the body was null or an HTML
            // page, so only the status is reported.
            return new ServiceResponse<T>
            {
                ErrorCode = -2,
                HttpStatusCode = (int)response.StatusCode,
                HttpStatus = response.StatusCode,
            };
        }
    }
}
