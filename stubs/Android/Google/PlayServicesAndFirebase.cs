// Stand-in for Google Play services (Android.Gms.Common) and Firebase (Firebase.Iid, Firebase.Messaging): always available, a local token, recorded topic subscriptions, pushes delivered by the device.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Android.Emulation;

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
        public const int ServiceInvalid = 9;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>Play services are present on the stand-in device.</summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        public bool IsUserResolvableError(int errorCode) => errorCode == ConnectionResult.ServiceMissing || errorCode == ConnectionResult.ServiceVersionUpdateRequired || errorCode == ConnectionResult.ServiceDisabled;

        /// <summary>
        /// Any non-zero code gives "SERVICE_MISSING" in this stub, unlike Play services, which
        /// names each code (2 gives "SERVICE_VERSION_UPDATE_REQUIRED").
        /// </summary>
        public string GetErrorString(int errorCode) => errorCode == ConnectionResult.Success ? "SUCCESS" : "SERVICE_MISSING";
    }
}

namespace Android.Gms.Common.Apis
{
    public class ApiException : Java.Lang.Exception
    {
        public ApiException(string message) : base(message) { }
        public int StatusCode { get; set; }
    }
}

namespace Firebase.Iid
{
    /// <summary>The app instance's push token: made once and kept in the device's data folder.</summary>
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        public string Token => Emulator.PushToken;

        public string Id => Emulator.PushToken.Substring(0, Math.Min(11, Emulator.PushToken.Length));

        public void DeleteInstanceId() => Emulator.ResetPushToken();
    }

    /// <summary>Told when the token is made (the device calls OnTokenRefresh at the app's first start).</summary>
    public class FirebaseInstanceIdService : Service
    {
        public virtual void OnTokenRefresh() { }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public void SubscribeToTopic(string topic) => Emulator.SubscribeTopic(topic);
        public void UnsubscribeFromTopic(string topic) => Emulator.UnsubscribeTopic(topic);
        public bool AutoInitEnabled { get; set; } = true;
    }

    /// <summary>A push message's data and notification parts.</summary>
    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data, string title = null, string body = null)
        {
            Data = new Dictionary<string, string>(data ?? new Dictionary<string, string>());
            if (title != null || body != null) Notification = new NotificationPayload(title, body);
            // The ID and send time are made locally when the message is built, while Firebase
            // supplies both from its server.
            MessageId = Guid.NewGuid().ToString("N");
            SentTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public IDictionary<string, string> Data { get; }
        /// <summary>
        /// Every message reports the news topic as its origin unless a caller sets From, unlike
        /// Firebase, where From is the sender or topic the message actually came through.
        /// </summary>
        public string From { get; set; } = "/topics/news";
        public string MessageId { get; }
        public long SentTime { get; }
        public NotificationPayload Notification { get; }

        public NotificationPayload GetNotification() => Notification;

        public class NotificationPayload : Java.Lang.Object
        {
            internal NotificationPayload(string title, string body) { Title = title; Body = body; }
            public string Title { get; }
            public string Body { get; }
        }
    }

    /// <summary>Receives pushes; the device delivers them with <see cref="Emulator.DeliverPush"/>.</summary>
    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }
        public virtual void OnDeletedMessages() { }
    }
}
