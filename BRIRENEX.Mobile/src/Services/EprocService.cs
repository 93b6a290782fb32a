/*
 * Fetches the user's financial figures. The user name returned by UserCredentialHelper.GetUsername
 * and the e-mail address are posted as JSON to GetEprocData through the Azure request path with
 * the user's token. The reply is deserialized into an EprocDataResult. Known failure statuses
 * become specific messages, and any exception becomes a connection message, each sent to
 * errorAction.
 */
using System;
using Microsoft.AppCenter.Crashes;
using MvvmCross.Plugin.Json;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BRIRENEX.Mobile.Core.Services;
using BRIRENEX.Mobile.Helpers;
using BRIRENEX.Mobile.Models;
using Xamarin;

namespace BRIRENEX.Mobile.Services
{
    public class EprocService : IEprocService
    {
        #region Fields
        private ISimpleRestService _simpleRestService;
        private const string _getEprocDataFormat = "GetEprocData";
        #endregion

        public EprocService(ISimpleRestService simpleRestService)
        {
            _simpleRestService = simpleRestService;
        }

        public async Task GetEprocDataAsync(Core.Models.UserCredential userCredential, Action<EprocDataResult> successAction, Action<Exception> errorAction)
        {
            try
            {
                HttpResponseMessage response;
                using (Insights.TrackTime("webAPI/GetEprocDataAsync"))
                {
                    //For the native app server side is Azure calling atTask Rest API which only takes the first name not domain name
                    var username = UserCredentialHelper.GetUsername(userCredential.Username);
                    var jsonConverter = new MvxJsonConverter();
                    var content = jsonConverter.SerializeObject(new { Username =  username ,Email = userCredential.Email});
                    // This call goes through AzureRequest, not Request. The timing covers both
                    // serialization and the POST.
                    response = await _simpleRestService.AzureRequest(userCredential.Token, true).PostAsync(_getEprocDataFormat, new StringContent(content, Encoding.UTF8, "application/json"));
                }

                // 404, 408 and 500 give messages such as "InternalServerError(401-404)". 403 gives
                // the Eproc denied text and 401 gives Reauthenticate. Each of these returns before
                // deserializing.
                if (response.StatusCode == HttpStatusCode.NotFound || response.StatusCode == HttpStatusCode.RequestTimeout || response.StatusCode == HttpStatusCode.InternalServerError)
                {
                    errorAction?.Invoke(new Exception(string.Format(ErrorMessage.ServerFailed, response.StatusCode)));
                    return;
                }
                else if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    errorAction?.Invoke(new Exception(ErrorMessage.EprocDeniedMessage));
                    return;
                }
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    errorAction?.Invoke(new Exception(ErrorMessage.ReauthenticateMessage));
                    return;
                }

                // Every other status reaches this line and its body is deserialized. A body that
                // is not valid JSON for EprocDataResult throws into the catch.
                successAction?.Invoke(JsonConvert.DeserializeObject<EprocDataResult>(response.Content.ReadAsStringAsync().Result));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>()
                {
                  {"User Name", userCredential.Username},
                  {"Source file",ex.StackTrace},
                  {"Method name","GetEprocDataAsync()" }
                });
                // SystemConnectionFailed has no {0}, so both extra arguments are ignored and the
                // fixed text is reported.
                errorAction?.Invoke(new Exception(string.Format(ErrorMessage.SystemConnectionFailed, ex.Message, "")));
            }
        }
    }
}
