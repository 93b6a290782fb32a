/*
 * Turns incoming Firebase Cloud Messaging messages into system notifications that open
 * NotificationView. OnMessageReceived makes sure the notification channel exists, picks the
 * message text and passes it to NotifyNotification3, which builds a notification suited to the
 * running Android version and posts it. Both builders share the static
 * DroidConstants.NotifyCounter, which goes up on every post and is shown as the notification
 * number. Both post under ID 1, so each new notification replaces the previous one instead of
 * stacking. Errors from building or posting in NotifyNotification3 are logged through
 * Common.ErrorLogger rather than thrown.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using AndroidX.Core.App;
using Android.OS;
using Firebase.Messaging;
using BRIRENEX.Mobile.UI.Droid.Utilities;
using BRIRENEX.Mobile.UI.Droid.Views;

namespace BRIRENEX.Mobile.UI.Droid.PushNotification
{
    /// <summary>
    /// The service is not exported, so other apps cannot start it; the MESSAGING_EVENT filter is
    /// how the Firebase library routes received messages here.
    /// </summary>
    [Service(Exported = false),
     IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";
        public static string RegistrationID { get; set; }

        // Firebase calls this for data messages, and for notification messages only while the app
        // is in the foreground; in the background the system shows notification payloads itself
        // without reaching this method.
        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);

            // On Android O and later, a notification posted to a channel that does not exist is
            // not shown, so the channel is created first; repeating the call with the same ID does
            // not add a second channel.
            CreateNotificationChannel();
            // A message without a "message" data key, such as a notification-only one, shows its
            // notification body.
            var msg = message.Data.TryGetValue("message", out var data) ? data : message.GetNotification()?.Body;

            // The title is fixed, whatever the payload holds. If the message has neither a
            // "message" key nor a notification body, msg is null and no text line is set.
            NotifyNotification3("New Tasks!", msg);
        }

        // Builds one notification for the running Android version and posts it; the outer try logs
        // any failure through Common.ErrorLogger, so no exception escapes to the Firebase service.
        private void NotifyNotification3(string title, string message)
        {
            try
            {
                // Must match the ID registered in CreateNotificationChannel, because the Android O
                // branch posts to this channel.
                string channelId = "garveno.brirenex.notification";
                // The static counter goes up once per post; the third message posted in a process
                // makes it 3, which the builders show as the notification number.
                DroidConstants.NotifyCounter += 1;
                var mNotifyManager = GetSystemService(NotificationService) as NotificationManager;
                var random = new Random();
                var notifyId = random.Next(1, 100);
                // With a fixed ID of 1, each Notify call replaces the earlier notification from
                // this service instead of adding another.
                notifyId = 1;

                var intent = new Intent(this, typeof(NotificationView));
                intent.PutExtra("BrirenexNotification", true);  //Setting to true to open notification page 
                // Clears activities above a running NotificationView and hands it this intent
                // instead of starting a second copy.
                intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                // OneShot lets the pending intent fire only once; Mutable is stated because
                // Android 12 and later require every PendingIntent to declare its mutability.
                var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Mutable);

                var osVersion = (int)Build.VERSION.SdkInt;
                // Before Honeycomb, the legacy Notification constructor and SetLatestEventInfo are
                // used. From the second message on, the text becomes a generic summary and Number
                // shows the count, for example 2 on the second message.
                if (osVersion < (int)BuildVersionCodes.Honeycomb)
                {
                    var notification = new Notification(Resource.Drawable.BRIRENEXSignUp, title);
                    notification.Flags = NotificationFlags.AutoCancel;
                    notification.Defaults = NotificationDefaults.Sound;
                    if (DroidConstants.NotifyCounter > 1)
                    {
                        message = "You've received new messages.";
                        notification.Number = DroidConstants.NotifyCounter;
                    }
                    notification.SetLatestEventInfo(this, title, message, PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Mutable));
                    mNotifyManager.Notify(notifyId, notification);
                }
                else
                {
                    NotificationCompat.Builder builder;
                    Notification notification;
                    // Below Android O no channel is used. Lollipop and later get the orange accent
                    // and the Icon drawable; earlier versions get the BRIRENEXSignUp icon with no
                    // color.
                    if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                    {
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                        {
                            builder = new NotificationCompat.Builder(this);
                            // The later SetContentTitle call overrides "Default notification", so
                            // the title shown is the title argument.
                            notification = builder
                            .SetContentIntent(pendingIntent)
                            .SetContentTitle("Default notification")
                            .SetColor((int)Color.Orange)
                            .SetSmallIcon(Resource.Drawable.Icon)
                            .SetTicker(message)
                            .SetAutoCancel(true)
                            .SetContentTitle(title)
                            .SetNumber(DroidConstants.NotifyCounter)
                            .SetDefaults((int)NotificationDefaults.All)
                            .SetContentText(message)
                            .Build();
                        }
                        else
                        {
                            builder = new NotificationCompat.Builder(this);
                            notification = builder
                            .SetContentIntent(pendingIntent)
                            .SetContentTitle("Default notification")
                            .SetSmallIcon(Resource.Drawable.BRIRENEXSignUp)
                            .SetTicker(message)
                            .SetAutoCancel(true)
                            .SetContentTitle(title)
                            .SetNumber(DroidConstants.NotifyCounter)
                            .SetDefaults((int)NotificationDefaults.All)
                            .SetContentText(message)
                            .Build();
                        }
                    }
                    else
                    {
                        // From Android O the builder is tied to the channel, and sound and
                        // importance then come from the channel's settings rather than from
                        // SetDefaults or SetPriority.
                        builder = new NotificationCompat.Builder(this, channelId);
                        notification = builder.SetContentIntent(pendingIntent)
                                      .SetContentTitle("Default notification")
                                      .SetColor((int)Color.Orange)
                                      .SetSmallIcon(Resource.Drawable.Icon)
                                      .SetTicker(message)
                                      .SetAutoCancel(true)
                                      .SetContentTitle(title)
                                      .SetNumber(DroidConstants.NotifyCounter)
                                      .SetDefaults((int)NotificationDefaults.All)
                                      .SetChannelId(channelId)
                                      .SetPriority(NotificationCompat.PriorityDefault)
                                      .SetContentText(message)
                                      .Build();
                    }


                    try
                    {
                        if (DroidConstants.NotifyCounter > 1)
                        {
                            message = "You've received new messages.";
                        }
                        mNotifyManager.Notify(notifyId, notification);
                    }
                    catch (Exception ex)
                    {
                        // Only posting failures are logged here; failures while building are
                        // caught by the outer handler.
                        Common.ErrorLogger(ex, "NotifyNotification3");
                    }
                }
            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "NotifyNotification3");
            }
        }

        // Runs on every message. Below Android O channels do not exist, so it returns at once;
        // otherwise it registers the channel that NotifyNotification3 and NotifyNotification2 post
        // to.
        public void CreateNotificationChannel()
        {
            string NOTIFICATION_CHANNEL_ID = "garveno.brirenex.notification";
            if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.O)
                return;

            try
            {
                string name = "BRIRENEX_Notifications";
                string description = "";
                // Users see "New Tasks!" as the channel name in system settings; Default
                // importance lets notifications make sound without appearing as heads-up pop-ups.
                var channel = new NotificationChannel(NOTIFICATION_CHANNEL_ID, "New Tasks!", NotificationImportance.Default)
                {
                    Description = "BRIRENEX Tasks appear in this channel"
                };
                var notificationManager = GetSystemService(NotificationService) as NotificationManager;
                notificationManager.CreateNotificationChannel(channel);

            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "CreateNotificationChannel");
            }
        }
        // An alternate builder with the same counter, intent and fixed-ID logic as
        // NotifyNotification3. It has no try block, so exceptions reach the caller, and its
        // Android O branch adds a large icon.
        private void NotifyNotification2(string title, string message)
        {
            string channelId = "garveno.brirenex.notification";
            DroidConstants.NotifyCounter += 1;
            var mNotifyManager = GetSystemService(NotificationService) as NotificationManager;
            var random = new Random();
            var notifyId = random.Next(1, 100);
            notifyId = 1;

            var intent = new Intent(this, typeof(NotificationView));
            intent.PutExtra("BrirenexNotification", true);  //Setting to true to open notification page 
            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Mutable);
            System.Threading.Tasks.Task.Delay(100000).Wait();

            var osVersion = (int)Build.VERSION.SdkInt;
            if (osVersion < (int)BuildVersionCodes.Honeycomb)
            {
                var notification = new Notification(Resource.Drawable.BRIRENEXSignUp, title);
                notification.Flags = NotificationFlags.AutoCancel;
                notification.Defaults = NotificationDefaults.Sound;
                if (DroidConstants.NotifyCounter > 1)
                {
                    message = "You've received new messages.";
                    notification.Number = DroidConstants.NotifyCounter;
                }
                notification.SetLatestEventInfo(this, title, message, PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Mutable));
                mNotifyManager.Notify(notifyId, notification);
            }
            else
            {
                NotificationCompat.Builder builder;
                Notification notification;
                if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                {
                    builder = new NotificationCompat.Builder(this);
                    notification = builder.SetContentIntent(pendingIntent)
                                  .SetContentTitle("Default notification")
                                  .SetSmallIcon(Resource.Drawable.BRIRENEXSignUp)
                                  .SetTicker(message)
                                  .SetAutoCancel(true)
                                  .SetContentTitle(title)
                                  .SetNumber(DroidConstants.NotifyCounter)
                                  .SetDefaults((int)NotificationDefaults.All)
                                  .SetContentText(message)
                                  .Build();
                }
                else
                {
                    builder = new NotificationCompat.Builder(this, channelId);
                    // The large bitmap is decoded from app resources on each call and shown beside
                    // the notification text.
                    Bitmap largeImage = BitmapFactory.DecodeResource(Resources, Resource.Drawable.BRIRENEXBigImage);
                    notification = builder.SetContentIntent(pendingIntent)
                                      .SetContentTitle("Default notification")
                                      .SetColor((int)Color.Orange)
                                      .SetSmallIcon(Resource.Drawable.Icon)
                                      .SetTicker(message)
                                      .SetAutoCancel(true)
                                      .SetContentTitle(title)
                                      .SetNumber(DroidConstants.NotifyCounter)
                                      .SetDefaults((int)NotificationDefaults.All)
                                      .SetLargeIcon(largeImage)
                                      .SetChannelId(channelId)
                                      .SetPriority(NotificationCompat.PriorityDefault)
                                      .SetContentText(message)
                                      .Build();
                }

                if (DroidConstants.NotifyCounter > 1)
                {
                    message = "You've received new messages.";
                }
                mNotifyManager.Notify(notifyId, notification);
            }
        }
    }
}
