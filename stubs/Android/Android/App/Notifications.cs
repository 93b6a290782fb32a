// Stand-in for Android.App notifications of Xamarin.Android: Notification, NotificationChannel, NotificationManager (posts are recorded for the device), PendingIntent.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Emulation;
using Android.Graphics;

namespace Android.App
{
    [Flags]
    public enum NotificationFlags
    {
        ShowLights = 1,
        OngoingEvent = 2,
        Insistent = 4,
        OnlyAlertOnce = 8,
        AutoCancel = 16,
        NoClear = 32,
        ForegroundService = 64,
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
        Lights = 4,
        All = -1,
    }

    public enum NotificationImportance
    {
        Unspecified = -1000,
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    public class Notification : Java.Lang.Object
    {
        public Notification() { When = DateTime.Now; }

        public Notification(int icon, string tickerText) : this()
        {
            Icon = icon;
            TickerText = tickerText;
        }

        public int Icon { get; set; }
        public string TickerText { get; set; }
        public NotificationFlags Flags { get; set; }
        public NotificationDefaults Defaults { get; set; }
        public int Number { get; set; }
        public DateTime When { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public string ContentTitle { get; set; }
        public string ContentText { get; set; }
        public string ChannelId { get; set; }
        public int Priority { get; set; }
        public int Color { get; set; }
        public Bitmap LargeIcon { get; set; }

        public void SetLatestEventInfo(Context context, string contentTitle, string contentText, PendingIntent contentIntent)
        {
            ContentTitle = contentTitle;
            ContentText = contentText;
            ContentIntent = contentIntent;
        }

        public override string ToString() => ContentTitle + ": " + ContentText;
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; set; }
        public NotificationImportance Importance { get; set; }
        public string Description { get; set; }
        public bool LightsEnabled { get; set; }
        public bool VibrationEnabled { get; set; }
        public void EnableLights(bool lights) => LightsEnabled = lights;
        public void EnableVibration(bool vibration) => VibrationEnabled = vibration;
    }

    /// <summary>The notification shade: posted notifications are kept in <see cref="Emulator.Notifications"/>.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        private readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        public void Notify(int id, Notification notification) => Notify(null, id, notification);

        public void Notify(string tag, int id, Notification notification)
        {
            if (notification == null) throw new ArgumentNullException(nameof(notification));
            Emulator.PostNotification(tag, id, notification);
        }

        public void Cancel(int id) => Emulator.CancelNotification(null, id);
        public void Cancel(string tag, int id) => Emulator.CancelNotification(tag, id);
        public void CancelAll() => Emulator.CancelAllNotifications();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels) _channels[channel.Id] = channel;
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (_channels) return _channels.TryGetValue(channelId, out var c) ? c : null;
        }

        public IList<NotificationChannel> NotificationChannels
        {
            get { lock (_channels) return _channels.Values.ToList(); }
        }

        /// <summary>
        /// Always true in this stub; Android reports whether the user has blocked the app's
        /// notifications.
        /// </summary>
        public bool AreNotificationsEnabled() => true;
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        NoCreate = 0x20000000,
        CancelCurrent = 0x10000000,
        UpdateCurrent = 0x08000000,
        Immutable = 0x04000000,
        Mutable = 0x02000000,
    }

    /// <summary>An intent to fire later (e.g. when the device taps a notification).</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Intent intent, PendingIntentFlags flags)
        {
            Intent = new Intent(intent);
            Flags = flags;
        }

        public Intent Intent { get; }
        public PendingIntentFlags Flags { get; }
        public bool IsCanceled { get; private set; }

        /// <summary>
        /// Context and request code are ignored and each call makes a new object, so NoCreate,
        /// UpdateCurrent and CancelCurrent do nothing; on Android they act on a matching existing
        /// PendingIntent, and NoCreate gives null when none exists.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, flags);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, flags);
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, flags);

        public class CanceledException : Java.Lang.Exception
        {
            public CanceledException() : base("PendingIntent was canceled") { }
        }

        /// <summary>Starts the intent's activity in the app's task (from outside the app).</summary>
        public void Send()
        {
            if (IsCanceled) throw new CanceledException();
            if (Flags.HasFlag(PendingIntentFlags.OneShot)) IsCanceled = true;
            var intent = new Intent(Intent);
            intent.AddFlags(ActivityFlags.NewTask);
            // Every PendingIntent starts an activity here, even one from GetBroadcast or
            // GetService, which on Android would send a broadcast or start a service.
            ActivityManager.StartActivity(intent, null, -1, null);
        }

        public void Cancel() => IsCanceled = true;
    }
}
