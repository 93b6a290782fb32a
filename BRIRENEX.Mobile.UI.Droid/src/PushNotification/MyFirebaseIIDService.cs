/*
 * Handles Firebase instance-ID token refreshes. When the refresh event arrives, OnTokenRefresh
 * reads the current token and logs it. It then saves the token with a registered flag in the app's
 * private preferences, and afterwards keeps a static copy in DroidConstants.DeviceRegistrationID.
 */
using System;
using Android.App;
using Android.Content;
using Firebase.Iid;
using Android.Util;
using BRIRENEX.Mobile.UI.Droid.Utilities;

namespace BRIRENEX.Mobile.UI.Droid.PushNotification
{
    /// <summary>
    /// The service is not exported, so other apps cannot start it; the INSTANCE_ID_EVENT filter
    /// lets the Firebase library deliver token changes to it.
    /// </summary>
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "MyFirebaseIIDService";
        public override void OnTokenRefresh()
        {
            base.OnTokenRefresh();
            // Get updated InstanceID token.
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, "FCM token: " + refreshedToken);
            SendRegistrationToServer(refreshedToken);
            Console.WriteLine("Device Id:" + refreshedToken);
            // The token goes into the private "BrirenexAppData" preferences under "DeviceId", with
            // IsPushRegistered set. Commit writes synchronously before the static copy is updated.
            var settings = GetSharedPreferences("BrirenexAppData", FileCreationMode.Private);
            var editsetting = settings.Edit();
            editsetting.PutString("DeviceId", refreshedToken);
            editsetting.PutBoolean("IsPushRegistered", true);
            editsetting.Commit();
            DroidConstants.DeviceRegistrationID = refreshedToken;
            SendRegistrationToServer(refreshedToken);
        }
        void SendRegistrationToServer(string token)
        {
        }
    }
}
