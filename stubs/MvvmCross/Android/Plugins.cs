// Stand-in for MvvmCross's Android plugin parts and UI types: WebBrowser (ACTION_VIEW intent), Visibility and Color converters, MvxVisibility, weak subscriptions.
using System;
using System.ComponentModel;
using System.Globalization;
using Android.Content;
using Android.Emulation;
using MvvmCross.Converters;
using MvvmCross.Plugin.WebBrowser;
using MvvmCross.UI;

namespace MvvmCross.UI
{
    public enum MvxVisibility
    {
        Visible,
        Collapsed,
        Hidden,
    }
}

namespace MvvmCross.Plugin.WebBrowser.Platforms.Android
{
    /// <summary>Opens a web page in the device's browser: an ACTION_VIEW intent for the URL.</summary>
    public class MvxWebBrowserTask : IMvxWebBrowserTask
    {
        public void ShowWebPage(string url)
        {
            var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(url));
            var activity = Emulator.TopActivity;
            if (activity != null)
            {
                activity.StartActivity(intent);
                return;
            }
            intent.AddFlags(ActivityFlags.NewTask);
            global::Android.App.Application.Context.StartActivity(intent);
        }
    }
}

namespace MvvmCross.Plugin.Visibility
{
    /// <summary>Visibility converters return an MvxVisibility; the Visibility binding maps it to the view.</summary>
    public abstract class MvxBaseVisibilityValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Convert(value, parameter, culture);

        protected abstract MvxVisibility Convert(object value, object parameter, CultureInfo culture);

        /// <summary>True for true, non-zero numbers, non-empty strings and other non-null values.</summary>
        protected static bool IsVisible(object value)
        {
            switch (value)
            {
                case null: return false;
                case bool b: return b;
                case int i: return i != 0;
                case long l: return l != 0;
                case double d: return d != 0;
                case string s: return s.Length > 0;
                default: return true;
            }
        }
    }

    public class MvxVisibilityValueConverter : MvxBaseVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture) =>
            IsVisible(value) ? MvxVisibility.Visible : MvxVisibility.Collapsed;
    }

    public class MvxInvertedVisibilityValueConverter : MvxBaseVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture) =>
            IsVisible(value) ? MvxVisibility.Collapsed : MvxVisibility.Visible;
    }
}

namespace MvvmCross.Plugin.Color
{
    /// <summary>An Android Color from a Color, an ARGB int or a "#RRGGBB" text.</summary>
    public class MvxNativeColorValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case global::Android.Graphics.Color c: return c;
                case int argb: return new global::Android.Graphics.Color(argb);
                case string s when !string.IsNullOrEmpty(s): return global::Android.Graphics.Color.ParseColor(s);
                default: return null;
            }
        }
    }
}

namespace MvvmCross.WeakSubscription
{
    public static class MvxWeakSubscriptionExtensions
    {
        /// <summary>Subscribes to PropertyChanged; dispose the result to unsubscribe.</summary>
        public static IDisposable WeakSubscribe(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            PropertyChangedEventHandler handler = (s, e) => eventHandler(s, e);
            source.PropertyChanged += handler;
            return new Unsubscriber(() => source.PropertyChanged -= handler);
        }

        private sealed class Unsubscriber : IDisposable
        {
            private Action _action;
            public Unsubscriber(Action action) { _action = action; }
            public void Dispose() { _action?.Invoke(); _action = null; }
        }
    }
}
