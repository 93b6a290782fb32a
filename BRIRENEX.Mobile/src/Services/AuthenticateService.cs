/*
 * Talks to the identity endpoints of the REST service for sign-in, token checks, user lookup and
 * the push-notification setting. Each public method is async but returns no data: it builds a
 * request through ISimpleRestService, maps the HTTP status to a message and calls successAction or
 * errorAction. Exceptions inside the try blocks are caught, reported to errorAction and logged
 * with App Center Crashes. Sign-in posts the credentials, takes the token from the Authorization
 * response header, then uses that token at once for a GET of the same path to fill in the
 * UserCredential.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Microsoft.AppCenter.Crashes;
using MvvmCross.Plugin.Json;
using Newtonsoft.Json;
using BRIRENEX.Mobile.Core.Services;
using BRIRENEX.Mobile.Core.Models;
using Xamarin;

namespace BRIRENEX.Mobile.Services
{
    public class AuthenticateService : IAuthenticateService
    {
        /// <summary>
        /// Relative path shared by the ping, the user lookup, the sign-in POST and the push-setting
        /// GET. The push-setting POST uses identity/profile instead.
        /// </summary>
        public const string Identify = "identity";
        private readonly ISimpleRestService _simpleRestService;
        private readonly string userProfileFormat = "identity/profile";
        /// <summary>
        /// SetUserMobilePushNotification serializes a fresh value into this field before each post,
        /// so the initial text is never what gets sent.
        /// </summary>
        private string UserProfileIdentity = "{\"MobilePushNotification\":true}";

        public AuthenticateService(ISimpleRestService simpleRestService)
        {
            _simpleRestService = simpleRestService;
        }

        /// <summary>
        /// Pings the server to verify if the Token is still valid.
        /// </summary>
        /// <param name="securityToken">Security Token.</param>
        /// <param name="successAction">Success action.</param>
        /// <param name="errorAction">Error action.</param>
        public async Task PingAsync(string securityToken, Action<string> successAction, Action<Exception> errorAction)
        {
            try
            {
                // PingAsync, GetUserAsync and AuthenticateAsync call this before their request.
                // The two push-setting methods do not.
                _simpleRestService.RemoveSecurityToken();
                var response = await _simpleRestService
                                    .Request(securityToken, true)
                                    .GetAsync(Identify);
                // Only 200 counts as valid. Any other status, other 2xx codes included, is
                // reported as an invalid token.
                if (response.StatusCode == HttpStatusCode.OK)
                    successAction?.Invoke(securityToken);
                else
                    errorAction?.Invoke(new Exception("Authentication Failed: Invalid Token!"));

            }
            catch (Exception ex)
            {
                // Any exception, a network failure included, is reported through errorAction.
                errorAction?.Invoke(new Exception(string.Format("Authentication Failed: '{0}' when validating the Token", ex.Message)));
                // Logs the exception with one property that joins the inner exception, message and
                // stack trace with "->". errorAction has already been called by this point.
                Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>()
                {                      
                      { "Source file - ", ex.InnerException+"->"+ex.Message +"->"+ex.StackTrace},
                      { "Method name", "public async void PingAsync()" }
                });
            }
        }

        /// <summary>
        /// Used only for Image Download at the moment.
        /// </summary>
        /// <param name="securityToken">Security token.</param>
        /// <param name="successAction">Success action.</param>
        /// <param name="errorAction">Error action.</param>
        public async Task GetUserAsync(string securityToken, Action<User> successAction, Action<Exception> errorAction)
        {
           
            try
            {
                _simpleRestService.RemoveSecurityToken();
                var response = await _simpleRestService
                                    .Request(securityToken, true)
                                    .GetAsync(Identify);


                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // Result blocks until the body is read. A failure there or in deserialization
                    // goes to the catch and is reported as a token-validation error.
                    var result = response.Content.ReadAsStringAsync().Result;
                    successAction?.Invoke(JsonConvert.DeserializeObject<User>(result));
                }
                else
                    errorAction?.Invoke(new Exception("Authentication Failed: Invalid Token!"));

            }
            catch (Exception ex)
            {
                errorAction?.Invoke(new Exception(string.Format("Authentication Failed: '{0}' when validating the Token", ex.Message)));
                Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>()
                {
                      { "Source file - ", ex.InnerException+"->"+ex.Message +"->"+ex.StackTrace},
                      { "Method name", "public async void GetUserAsync(string securityToken, Action<User> successAction, Action<Exception> errorAction)"}
                      
                });
            }
        }

        /// <summary>
        /// Authenticates through WS and return a security token.
        /// </summary>
        /// <param name="userCredential">User Credential.</param>
        /// <param name="successAction">Success action.</param>
        /// <param name="errorAction">Error action.</param>
        public async Task AuthenticateAsync(UserCredential userCredential, Action<UserCredential> successAction,Action<Exception> errorAction)
        {
            var jsonConverter = new MvxJsonConverter();
            // This runs before the try, so a null userCredential throws to the caller instead of
            // reaching errorAction. The anonymous type's lower-case property names become the JSON
            // keys password, username and tenant.
            var content = jsonConverter.SerializeObject(new { password = userCredential.Password, username = userCredential.Username, tenant = userCredential.Tenant });
            try
            {
                _simpleRestService.RemoveSecurityToken();
                HttpResponseMessage response;
                // TrackTime measures only the POST. The using block ends the measurement before
                // the status is examined.
                using (Insights.TrackTime("webAPI/AuthenticateAsync"))
                {
                    response = await _simpleRestService
                                        .Request()
                                        .PostAsync(Identify, new StringContent(content, Encoding.UTF8, "application/json"));
                }               

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // A 200 without an Authorization header is treated as a wrong username or
                    // password. If the header has several values, First takes the first.
                    if (response.Headers.Contains("Authorization"))
                    {
                        //pass the Token to userCredential
                        userCredential.Token = response.Headers.GetValues("Authorization").First();
                        // The new token is used at once to load the profile.
                        var profileResponse = await _simpleRestService
                                                           .Request(userCredential.Token, true)
                                                           .GetAsync(Identify);

                        // The profile body is read before its status is checked. A failure while
                        // reading it lands in the catch and is shown as the network-unavailable
                        // message.
                        var result = profileResponse.Content.ReadAsStringAsync().Result;
                        // A profile that cannot be read fails the sign-in as the statuses below do.
                        if (profileResponse.StatusCode != HttpStatusCode.OK)
                        {
                            // A 404 on the profile maps to the network message, and any other
                            // non-200 profile status to invalid credentials. The token already
                            // copied into userCredential stays there.
                            errorAction?.Invoke(new Exception(profileResponse.StatusCode == HttpStatusCode.NotFound ? ErrorMessage.NetworkConnectionFailed : "Authentication Failed: Invalid Username or Password!"));
                            return;
                        }
                        // No trimming is done. A body starting with '{' is parsed as User and four
                        // fields are copied. Anything else, including whitespace before a brace,
                        // goes to the else branch.
                        if (result.StartsWith("{"))
                        {
                            var profile = JsonConvert.DeserializeObject<User>(result);

                            //pass GUID to userCredential
                            userCredential.UserId = profile.UserId;
                            userCredential.AccountGuid = profile.AccountGuid;
                            userCredential.Email = profile.Email;
                            userCredential.MobilePushNotification = profile.MobilePushNotification;
                        }
                        else
                        {
                            // The whole non-JSON body becomes Email. UserId, AccountGuid and
                            // MobilePushNotification keep whatever values they had.
                            userCredential.Email = result;
                        }
                        successAction?.Invoke(userCredential);
                    }
                    else
                        errorAction?.Invoke(new Exception("Authentication Failed: Invalid Username or Password!"));
                }
                else if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    // A 404 on sign-in is reported as a network problem. Every other non-200
                    // status, such as 401 or 500, is reported as invalid credentials.
                    errorAction?.Invoke(new Exception(ErrorMessage.NetworkConnectionFailed));
                }
                else
                    errorAction?.Invoke(new Exception("Authentication Failed: Invalid Username or Password!"));
            }
            catch (Exception ex)
            {
                // Whatever the exception, including one thrown by successAction, the user sees the
                // network-unavailable message. The device type is logged alongside it.
                Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>()
                {
                  {"Device", userCredential.DeviceType},
                  {"Source file",ex.StackTrace},
                  {"Method name","public async Task AuthenticateAsync(UserCredential userCredential, Action<UserCredential> successAction,Action<Exception> errorAction)" }
                });
                errorAction?.Invoke(new Exception("Authentication Failed: Network unavailable when making Authentication"));
            }
        }

        /// <summary>
        /// Posts the flag to identity/profile. 401 maps to ReauthenticateMessage and every other
        /// failure status to ServerFailed. A success status reports "true".
        /// </summary>
        public async Task SetUserMobilePushNotification(string securityToken, bool flagMobilePushNotification, Action<string> successAction, Action<Exception> errorAction)
        {
            try
            {
                var jsonConverter = new MvxJsonConverter();
                // Example: a false flag serializes to {"MobilePushNotification":false}.
                UserProfileIdentity = jsonConverter.SerializeObject(new { MobilePushNotification = flagMobilePushNotification });

                HttpResponseMessage response;
                using (Insights.TrackTime("webAPI/identity/profile"))
                {
                    response = await _simpleRestService.Request(securityToken, true).PostAsync(userProfileFormat, new StringContent(UserProfileIdentity, Encoding.UTF8, "application/json"));
                }

                // 404, 408 and 500 are checked first, so a 404 reports "NotFound(401-404)". 401 is
                // checked next and reported as Reauthenticate. Any other non-2xx status, such as
                // 403, gives "Forbidden(401-404)".
                if (response.StatusCode == System.Net.HttpStatusCode.NotFound || response.StatusCode == System.Net.HttpStatusCode.RequestTimeout || response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                {
                    errorAction?.Invoke(new Exception(string.Format(ErrorMessage.ServerFailed, response.StatusCode)));
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    errorAction?.Invoke(new Exception(ErrorMessage.ReauthenticateMessage));
                }
                else if (!response.IsSuccessStatusCode)
                {
                    errorAction?.Invoke(new Exception(string.Format(ErrorMessage.ServerFailed, response.StatusCode)));
                }
                else
                {
                    // successAction is invoked without a null check. A null callback throws here
                    // and is reported through the catch as the settings network error.
                    successAction.Invoke("true");
                }
            }
            catch (Exception ex)
            {
                // string.Format with no arguments returns the text unchanged.
                errorAction?.Invoke(new Exception(string.Format(ErrorMessage.SettingsNetworkErrorMessage)));
                Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>()
                {
                  {"Source file",ex.StackTrace},
                  {"Method name","SetUserMobilePushNotification()" }
                });
            }

        }

        /// <summary>
        /// Reads the push-notification flag from the identity profile. Statuses map the same way as
        /// in SetUserMobilePushNotification, and a success delivers the bool.
        /// </summary>
        public async Task GetUserMobilePushNotification(string userCredentialToken, Action<bool> successAction, Action<Exception> errorAction)
        {
            try
            {
                var settingResponse = await _simpleRestService
                                        .Request(userCredentialToken, true)
                                        .GetAsync(Identify);
                
                // The body is read before the status is checked, but its text is used only when
                // the status is a success.
                var result = settingResponse.Content.ReadAsStringAsync().Result;

                if (settingResponse.StatusCode == HttpStatusCode.NotFound || settingResponse.StatusCode == HttpStatusCode.RequestTimeout || settingResponse.StatusCode == HttpStatusCode.InternalServerError)
                {
                    errorAction?.Invoke(new Exception(string.Format(ErrorMessage.ServerFailed, settingResponse.StatusCode)));
                }
                else if (settingResponse.StatusCode == HttpStatusCode.Unauthorized)
                {
                    errorAction?.Invoke(new Exception(ErrorMessage.ReauthenticateMessage));
                }
                else if (!settingResponse.IsSuccessStatusCode)
                {
                    errorAction?.Invoke(new Exception(string.Format(ErrorMessage.ServerFailed, settingResponse.StatusCode)));
                }
                else
                {
                    // A body that is not a JSON object is reported as the settings network error.
                    if (result.StartsWith("{"))
                    {
                        // Deserializes the body as User and passes on only its
                        // MobilePushNotification value. A null successAction throws into the
                        // catch.
                        var profile = JsonConvert.DeserializeObject<User>(result);
                        successAction.Invoke(profile.MobilePushNotification);
                    }
                    else
                        errorAction?.Invoke(new Exception(ErrorMessage.SettingsNetworkErrorMessage));
                }


            }
            catch (Exception ex)
            {
                // Logs first and then reports the settings network error, the reverse of the order
                // used in PingAsync and GetUserAsync.
                Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>()
                {
                  {"Source file",ex.StackTrace},
                  {"Method name","GetUserMobilePushNotification()" }
                });
                errorAction?.Invoke(new Exception(string.Format(ErrorMessage.SettingsNetworkErrorMessage)));
            }
        }
    }
}
