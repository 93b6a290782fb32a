// Stand-in for Xamarin.AndroidX AppCompat and Core: AppCompatActivity and its support action bar, the AppCompat AlertDialog, NotificationCompat, ContextCompat, ViewCompat.
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    /// <summary>The support action bar; it shows on the same title bar as the platform one.</summary>
    public class ActionBar : Java.Lang.Object
    {
        private readonly Android.App.ActionBar _bar;

        internal ActionBar(Android.App.ActionBar bar) { _bar = bar; }

        public string Title { get => _bar.Title; set => _bar.Title = value; }
        public string Subtitle { get => _bar.Subtitle; set => _bar.Subtitle = value; }
        public float Elevation { get => _bar.Elevation; set => _bar.Elevation = value; }
        public bool IsShowing => _bar.IsShowing;
        public Drawable Icon => _bar.Icon;
        public Drawable BackgroundDrawable => _bar.BackgroundDrawable;
        public bool DisplayHomeAsUpEnabled => _bar.DisplayHomeAsUpEnabled;

        public void Show() => _bar.Show();
        public void Hide() => _bar.Hide();
        public void SetIcon(int resId) => _bar.SetIcon(resId);
        public void SetIcon(Drawable icon) => _bar.SetIcon(icon);
        public void SetLogo(int resId) => _bar.SetLogo(resId);
        public void SetBackgroundDrawable(Drawable d) => _bar.SetBackgroundDrawable(d);
        public void SetHomeAsUpIndicator(int resId) => _bar.SetHomeAsUpIndicator(resId);
        public void SetHomeAsUpIndicator(Drawable indicator) => _bar.SetHomeAsUpIndicator(indicator);
        public void SetHomeButtonEnabled(bool enabled) => _bar.SetHomeButtonEnabled(enabled);
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => _bar.SetDisplayHomeAsUpEnabled(showHomeAsUp);
        public void SetDisplayShowHomeEnabled(bool showHome) => _bar.SetDisplayShowHomeEnabled(showHome);
        public void SetDisplayShowTitleEnabled(bool showTitle) => _bar.SetDisplayShowTitleEnabled(showTitle);
        public void SetDisplayUseLogoEnabled(bool useLogo) => _bar.SetDisplayUseLogoEnabled(useLogo);
        public void SetDisplayShowCustomEnabled(bool showCustom) => _bar.SetDisplayShowCustomEnabled(showCustom);
        public void SetCustomView(View view) => _bar.SetCustomView(view);
    }

    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        private ActionBar _supportActionBar;

        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ActionBar SupportActionBar => _supportActionBar ?? (_supportActionBar = new ActionBar(ActionBar));

        /// <summary>
        /// The toolbar is ignored, unlike AppCompat, which makes it the activity's action bar;
        /// SupportActionBar keeps wrapping the platform bar.
        /// </summary>
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) { }

        /// <summary>
        /// The stub always returns true without requesting any window feature.
        /// </summary>
        public bool SupportRequestWindowFeature(int featureId) => true;

        public void SupportInvalidateOptionsMenu() => InvalidateOptionsMenu();
    }

    public class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context) : base(context) { }
        public AppCompatDialog(Context context, int theme) : base(context, theme) { }
    }

    public class AlertDialog : AppCompatDialog
    {
        protected internal AlertDialog(Context context, int theme) : base(context, theme) { }

        public void SetView(View view) => SetContentView(view);

        public class Builder : AlertDialogBuilderBase<Builder, AlertDialog>
        {
            public Builder(Context context) : base(context, 0) { }
            public Builder(Context context, int themeResId) : base(context, themeResId) { }

            private protected override AlertDialog NewDialog(Context context, int themeResId) => new AlertDialog(context, themeResId);
        }
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public const int PriorityDefault = 0;
        public const int PriorityLow = -1;
        public const int PriorityMin = -2;
        public const int PriorityHigh = 1;
        public const int PriorityMax = 2;
        public const int DefaultAll = -1;
        public const int DefaultSound = 1;

        public class Builder : Java.Lang.Object
        {
            private readonly Notification _n = new Notification();

            public Builder(Context context) { }
            public Builder(Context context, string channelId) { _n.ChannelId = channelId; }

            public Builder SetContentTitle(string title) { _n.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { _n.ContentText = text; return this; }
            public Builder SetTicker(string tickerText) { _n.TickerText = tickerText; return this; }
            public Builder SetSmallIcon(int icon) { _n.Icon = icon; return this; }
            public Builder SetLargeIcon(Bitmap icon) { _n.LargeIcon = icon; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
            public Builder SetAutoCancel(bool autoCancel) { _n.Flags = autoCancel ? _n.Flags | NotificationFlags.AutoCancel : _n.Flags & ~NotificationFlags.AutoCancel; return this; }
            public Builder SetNumber(int number) { _n.Number = number; return this; }
            public Builder SetDefaults(int defaults) { _n.Defaults = (NotificationDefaults)defaults; return this; }
            public Builder SetChannelId(string channelId) { _n.ChannelId = channelId; return this; }
            public Builder SetPriority(int priority) { _n.Priority = priority; return this; }
            public Builder SetColor(int argb) { _n.Color = argb; return this; }
            public Builder SetOngoing(bool ongoing) { _n.Flags = ongoing ? _n.Flags | NotificationFlags.OngoingEvent : _n.Flags & ~NotificationFlags.OngoingEvent; return this; }
            /// <summary>
            /// SetWhen, SetGroup and SetStyle discard their argument in this stub, so the built
            /// notification carries no timestamp, group or style.
            /// </summary>
            public Builder SetWhen(long when) { return this; }
            public Builder SetGroup(string groupKey) { return this; }
            public Builder SetStyle(Java.Lang.Object style) { return this; }

            /// <summary>
            /// Every call returns the same Notification instance, so later builder calls change
            /// notifications already built, whereas AndroidX builds a new one each time.
            /// </summary>
            public Notification Build() => _n;
        }
    }

}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Color GetColor(Context context, int id) => context.Resources.GetColor(id);
        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
        public static int CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }
}

namespace AndroidX.Core.View
{
    public static class ViewCompat
    {
        public static bool CanScrollVertically(Android.Views.View view, int direction) => view != null && view.CanScrollVertically(direction);
        public static void SetElevation(Android.Views.View view, float elevation) { if (view != null) view.Elevation = elevation; }
    }
}
