/*
 * Registers the device for push notifications through an Azure Mobile Apps client. Any domain part
 * is stripped from the user name, which is packed with platform, app version and a fixed tag into
 * a NotificationRequest and posted to the register_notifications API. A non-empty RegistrationId
 * in the reply is stored on the instance and passed to successAction. Failures go to errorAction,
 * and general exceptions are first retried by recursion under a counter kept on the instance.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.WindowsAzure.MobileServices;
using MvvmCross;
using BRIRENEX.Mobile.Interfaces;

namespace BRIRENEX.Mobile.Services
{
	public class AzureService : IAzureService
    {
		/// <summary>
		/// Static, so each new AzureService replaces the client that every instance uses.
		/// </summary>
		public static MobileServiceClient MobileService;
        /// <summary>
        /// Counts attempts that failed with a general exception. It is reset only when the retry
        /// limit is reached, not on success, so earlier failures reduce the retries left for later
        /// calls on the same instance.
        /// </summary>
        int counter = 0;

        public AzureService()
        {
            MobileService = new MobileServiceClient(AzureSettings.AzureServiceUri, AzureSettings.AzureServiceKey);
        }

		private string PushIdentifier { get; set; }
        public string Username { get; set; }
		private string RegistrationId {  get; set; }

        // Set the platform specific push identifier here
        public void SetPushIdentifier(string pushIdentifier)
        {
            PushIdentifier = pushIdentifier;
        }

        /// <summary>
        /// Null until a registration succeeds on this instance.
        /// </summary>
        public string GetRegistrationId()
        {
            return RegistrationId;
        }

		public async Task RegisterWithNotificationHubsAsync(string userName, string pushIdentifier, string userId, string platform, Action<string> successAction, Action<Exception> errorAction)
        {
            try
            {
                // Both are resolved from the MvvmCross container inside the try, so a failed
                // resolve takes the general catch and its retry path.
                var versionDetail = Mvx.IoCProvider.Resolve<IVersionDetail>();
                var deviceDetails = Mvx.IoCProvider.Resolve<IDeviceDetails>();
                
                // Example: "corp\jdoe" splits into two parts and sends "jdoe", while "jdoe" alone
                // is sent unchanged. With three parts only the second is used. A null userName
                // throws into the general catch.
                string[] userParts = userName.Split('\\');
                string usrName = "";
                if (userParts.Length >=2)
                {
                    usrName = userParts[1];
                }
                else
                {
                    usrName = userName;
                }
                var notificationObj = new NotificationRequest
                {
                    PushIdentifier = pushIdentifier,                  
                    Platform = platform,
                    Tag = "AllUsers",
                    UserName = usrName,
                    Version = versionDetail.GetAppVersion(),
                    UserId = userId
				};
                
				// Posts with no extra parameters. The API name matches
				// AzureSettings.AzureServiceName.
				var response = await MobileService.InvokeApiAsync<NotificationRequest,RegistrationResult>("register_notifications", notificationObj, HttpMethod.Post, null);
                // An empty id is reported at once, with no retry.
                if (string.IsNullOrEmpty(response.RegistrationId))
                {
                    errorAction?.Invoke(new Exception(ErrorMessage.PushNotificationRegistrationFailed));
                }
                else
                {
                    // Captured the generated/supplied register ID for the device from push response.
                    RegistrationId = response.RegistrationId;
                    // The analytics event records the full user name with its domain part, not the
                    // stripped one.
                    Analytics.TrackEvent("Notification Registration", new System.Collections.Generic.Dictionary<String, String>
                    {
                         { "User Name", userName },{ "Platform", platform },{"DeviceType",deviceDetails.DeviceType.ToString() }
                    });
                    successAction?.Invoke(RegistrationId);
                }
            }
			catch (MobileServiceInvalidOperationException e)
			{
                // This exception type skips the retry path and is reported directly with its
                // message.
                Crashes.TrackError(e, new System.Collections.Generic.Dictionary<String, String>()
                {
                  {"User Name", userName},
                  { "Source file",e.StackTrace},
                  {"Method name","RegisterWithNotificationHubsAsync()" }
                });
				errorAction?.Invoke(new Exception(string.Format(ErrorMessage.PushNotificationMessage, e.Message)));
			}
			catch (Exception ex)
			{
                Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<String, String>()
                {
                  {"User Name", userName},
                  {"Source file",ex.StackTrace},
                  {"Method name","RegisterWithNotificationHubsAsync()" }
                });
                counter = counter + 1;
                // Because the counter is shared, a run of failures gives one first attempt plus
                // five retries. Each retry is awaited and reports to the caller's callbacks, so the
                // sixth failure resets the counter and invokes the caller's errorAction.
                if (counter <= 5)
                {
                    //hub failed retry maximum 5 times
                    await RegisterWithNotificationHubsAsync(userName, pushIdentifier, userId, platform,
                        successAction,
                        errorAction
                    );
                }
                else
                {
                    counter = 0;
                    errorAction?.Invoke(new Exception(string.Format(ErrorMessage.PushNotificationMessage, ex.Message)));
                }
            }
		}    
    }

    /// <summary>
    /// Body posted to register_notifications. RegisterWithNotificationHubsAsync sets every member.
    /// </summary>
    public class NotificationRequest
    {
        public string Platform { get; set; }

        public string Tag { get; set; }

        public string UserId { get; set; }

        public string PushIdentifier { get; set; }

        public string UserName { get; set; }

		public string Version { get; set; }
    }

	/// <summary>
	/// Reply of the registration call. Only RegistrationId is read here.
	/// </summary>
	public class RegistrationResult
	{
		public string RegistrationId { get; set; }
           
		public string ExpirationTime { get; set; }
	}
}
