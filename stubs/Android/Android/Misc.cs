// Stand-in for smaller Xamarin.Android namespaces: Android.Net (Uri, connectivity), Android.Provider, Android.Webkit, Android.Preferences, Android.Locations, Android.Renderscripts, Android.App.Admin, and the android.R ids (Android.Resource).
using System;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Emulation;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android
{
    /// <summary>android.R: the framework ids, strings and layouts the app refers to.</summary>
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Home = 16908332;
            public const int Content = 16908290;
            public const int List = 16908298;
            public const int Empty = 16908292;
            public const int Text1 = 16908308;
            public const int Text2 = 16908309;
            public const int Title = 16908310;
            public const int Message = 16908299;
            public const int Button1 = 16908313;
            public const int Button2 = 16908314;
            public const int Button3 = 16908315;
            public const int Icon = 16908294;
        }

        public sealed class String
        {
            public const int Cancel = 17039360;
            public const int Copy = 17039361;
            public const int No = 17039369;
            public const int Ok = 17039370;
            public const int Yes = 17039379;
        }

        public sealed class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleListItem2 = 17367044;
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
        }

        public sealed class Color
        {
            public const int White = 17170443;
            public const int Black = 17170444;
            public const int Transparent = 17170445;
        }

        public sealed class Drawable
        {
            public const int IcMenuAdd = 17301555;
            public const int IcDialogAlert = 17301543;
        }
    }
}

namespace Android.Net
{
    /// <summary>android.net.Uri, parsed with System.Uri where it can be.</summary>
    public class Uri : Java.Lang.Object, IParcelable
    {
        private readonly string _text;

        private Uri(string text) { _text = text ?? ""; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public string Scheme => Match("^([a-zA-Z][a-zA-Z0-9+.-]*):");
        public string Host => System.Uri.TryCreate(_text, UriKind.Absolute, out var u) ? u.Host : null;
        /// <summary>
        /// System.Uri leaves AbsolutePath percent-encoded, so "a%20b" stays encoded here while
        /// Android's getPath decodes it; text that is not an absolute URI comes back whole, query
        /// included.
        /// </summary>
        public string Path => System.Uri.TryCreate(_text, UriKind.Absolute, out var u) ? u.AbsolutePath : _text;
        public string LastPathSegment { get { var p = Path?.TrimEnd('/'); return p?.Substring(p.LastIndexOf('/') + 1); } }
        public string Query => System.Uri.TryCreate(_text, UriKind.Absolute, out var u) ? u.Query.TrimStart('?') : null;

        public string GetQueryParameter(string key)
        {
            var query = Query;
            if (string.IsNullOrEmpty(query)) return null;
            foreach (var part in query.Split('&'))
            {
                var pair = part.Split(new[] { '=' }, 2);
                if (System.Uri.UnescapeDataString(pair[0]) == key) return pair.Length > 1 ? System.Uri.UnescapeDataString(pair[1]) : "";
            }
            return null;
        }

        private string Match(string pattern)
        {
            var m = Regex.Match(_text, pattern);
            return m.Success ? m.Groups[1].Value : null;
        }

        public override string ToString() => _text;
        public override bool Equals(object obj) => obj is Uri other && other._text == _text;
        public override int GetHashCode() => _text.GetHashCode();
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo() { }
        public bool IsConnected => Emulator.NetworkConnected;
        public bool IsConnectedOrConnecting => Emulator.NetworkConnected;
        public bool IsAvailable => Emulator.NetworkConnected;
        /// <summary>
        /// Always Wi-Fi; Android reports the real type of the active network.
        /// </summary>
        public ConnectivityType Type => ConnectivityType.Wifi;
        public string TypeName => "WIFI";
    }

    /// <summary>Network state; the device switches it with <see cref="Emulator.NetworkConnected"/>.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        internal static readonly ConnectivityManager Instance = new ConnectivityManager();

        /// <summary>The active network, or null when the device is offline.</summary>
        public NetworkInfo ActiveNetworkInfo => Emulator.NetworkConnected ? new NetworkInfo() : null;

        /// <summary>
        /// The type is ignored, so Mobile and Wifi both look connected whenever the device is
        /// online; Android reports each network type on its own.
        /// </summary>
        public NetworkInfo GetNetworkInfo(ConnectivityType type) => Emulator.NetworkConnected ? new NetworkInfo() : null;
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        public bool IsWifiEnabled => Emulator.NetworkConnected;
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ExtraOutput = "output";
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";

        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/images/media");
                public static Android.Net.Uri InternalContentUri => Android.Net.Uri.Parse("content://media/internal/images/media");
            }

            public static class ImageColumns
            {
                public const string Data = "_data";
                public const string DisplayName = "_display_name";
                public const string Id = "_id";
            }
        }
    }

}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public string DefaultTextEncodingName { get; set; }
        public void SetSupportZoom(bool support) { }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, int errorCode, string description, string failingUrl) { }
    }

    public class WebChromeClient : Java.Lang.Object
    {
    }

    /// <summary>A web view: it keeps the HTML or URL it was given; <see cref="PlainText"/> is what the device shows.</summary>
    public class WebView : Android.Widget.FrameLayout
    {
        private WebViewClient _client;

        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public string Data { get; private set; }

        /// <summary>The page's text without tags.</summary>
        public string PlainText
        {
            get
            {
                if (Data == null) return Url;
                var text = Regex.Replace(Data, "<br\\s*/?>|</p>|</div>|</li>", "\n", RegexOptions.IgnoreCase);
                text = Regex.Replace(text, "<[^>]+>", "");
                return System.Net.WebUtility.HtmlDecode(text).Trim();
            }
        }

        public void SetWebViewClient(WebViewClient client) => _client = client;
        public void SetWebChromeClient(WebChromeClient client) { }

        public void LoadData(string data, string mimeType, string encoding) => Load(null, data);
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => Load(baseUrl, data);
        public void LoadUrl(string url) => Load(url, null);
        public void Reload() => Load(Url, Data);
        public void StopLoading() { }
        /// <summary>
        /// No history is kept, so going back never works; Android keeps a back-forward list.
        /// </summary>
        public bool CanGoBack() => false;
        public void GoBack() { }

        private void Load(string url, string data)
        {
            // Nothing is fetched or rendered: LoadUrl keeps only the address, OnReceivedError
            // never runs, and OnPageStarted and OnPageFinished run back to back in one posted
            // item, where Android calls them as the page actually loads.
            Url = url ?? "about:blank";
            Data = data;
            var client = _client;
            if (client == null) return;
            var loadedUrl = Url;
            new Handler(Looper.MainLooper).Post(() =>
            {
                client.OnPageStarted(this, loadedUrl, null);
                client.OnPageFinished(this, loadedUrl);
            });
        }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
    }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}

namespace Android.Renderscripts
{
    /// <summary>Imported statically by the app; none of its members are used.</summary>
    public class ScriptIntrinsicConvolve3x3 : Java.Lang.Object
    {
    }
}

namespace Android.App.Admin
{
    public class DevicePolicyManager : Java.Lang.Object
    {
    }
}

namespace Android.Support.V4.App
{
    /// <summary>The old support-library namespace the app still imports; everything moved to AndroidX.</summary>
    public static class SupportLibrary
    {
    }
}
