// Stand-in for Android.Content.Res and Android.Content.PM of Xamarin.Android: Resources (values read from the app's Resources/ folder), Configuration, TypedArray, AssetManager, PackageManager.
using System;
using System.IO;
using System.Linq;
using Android.Emulation;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    [Flags]
    public enum ScreenLayout
    {
        SizeMask = 0x0F,
        SizeUndefined = 0x00,
        SizeSmall = 0x01,
        SizeNormal = 0x02,
        SizeLarge = 0x03,
        SizeXlarge = 0x04,
        LongMask = 0x30,
        LongNo = 0x10,
        LongYes = 0x20,
    }

    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
    }

    public class Configuration : Java.Lang.Object
    {
        /// <summary>Size class of the screen: large (xlarge) on a tablet, normal on a phone.</summary>
        public ScreenLayout ScreenLayout => Emulator.IsTablet ? ScreenLayout.SizeXlarge | ScreenLayout.LongNo : ScreenLayout.SizeNormal | ScreenLayout.LongYes;
        /// <summary>
        /// Always portrait in this stub; Android reports landscape while the device is turned.
        /// </summary>
        public Orientation Orientation => Orientation.Portrait;
        public int SmallestScreenWidthDp => Emulator.IsTablet ? 800 : 411;
        public int ScreenWidthDp => SmallestScreenWidthDp;
        public int ScreenHeightDp => Emulator.IsTablet ? 1280 : 731;
        public int DensityDpi => (int)(DisplayMetrics.Current.Density * 160);
        public Java.Util.Locale Locale => Java.Util.Locale.Default;
    }

    /// <summary>The app's resources, read from the Resources/ folder next to the app (values, layouts, menus).</summary>
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        public class Theme : Java.Lang.Object
        {
            internal static readonly Theme Default = new Theme();
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }

        public Configuration Configuration { get; } = new Configuration();

        public DisplayMetrics DisplayMetrics => DisplayMetrics.Current;

        public static Resources System => Instance;

        public string GetString(int id) => ResourceTable.GetString(id);

        public string GetString(int id, params object[] formatArgs) => JavaFormat.Format(ResourceTable.GetString(id), formatArgs);

        public Java.Lang.ICharSequence GetText(int id) => new Java.Lang.String(GetString(id));

        public string[] GetStringArray(int id) => ResourceTable.GetStringArray(id);

        public int[] GetIntArray(int id) => ResourceTable.GetStringArray(id).Select(s => int.TryParse(s, out var i) ? i : 0).ToArray();

        public bool GetBoolean(int id) => ResourceTable.GetBoolean(id);

        public int GetInteger(int id) => ResourceTable.GetInteger(id);

        public Color GetColor(int id) => ResourceTable.GetColor(id);

        /// <summary>
        /// The theme is ignored here; Android uses it to resolve colors that depend on the theme.
        /// </summary>
        public Color GetColor(int id, Theme theme) => ResourceTable.GetColor(id);

        public float GetDimension(int id) => ResourceTable.GetDimension(id);

        /// <summary>
        /// Only rounds here, so a nonzero dimension below half a pixel gives 0; Android also rounds
        /// but makes any nonzero size at least one pixel.
        /// </summary>
        public int GetDimensionPixelSize(int id) => (int)Math.Round(ResourceTable.GetDimension(id));

        public int GetDimensionPixelOffset(int id) => (int)ResourceTable.GetDimension(id);

        /// <summary>
        /// No art is loaded: the drawable only carries the resource name, and an unknown id gives
        /// one named by the decimal id instead of the NotFoundException Android throws.
        /// </summary>
        public Drawable GetDrawable(int id) => new NamedDrawable(ResourceTable.GetName(id) ?? id.ToString());

        public Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);

        /// <summary>The id of a resource by name and type ("action_bar_title", "id", "android"), or 0.</summary>
        public int GetIdentifier(string name, string defType, string defPackage) => ResourceTable.GetIdentifier(name, defType, defPackage);

        public string GetResourceEntryName(int id) => ResourceTable.GetName(id) ?? throw new NotFoundException("Unable to find resource ID #0x" + id.ToString("x"));

        public string GetResourceTypeName(int id) => ResourceTable.GetTypeName(id) ?? throw new NotFoundException("Unable to find resource ID #0x" + id.ToString("x"));

        public string GetResourceName(int id) => Emulator.PackageName + ":" + GetResourceTypeName(id) + "/" + GetResourceEntryName(id);
    }

    /// <summary>Attribute values of one layout element, indexed by an attribute group (a styleable).</summary>
    public class TypedArray : Java.Lang.Object
    {
        private readonly IAttributeSet _set;
        private readonly int[] _attrs;
        private readonly string[] _values;

        internal TypedArray(IAttributeSet set, int[] attrs)
        {
            _set = set;
            _attrs = attrs ?? new int[0];
            _values = new string[_attrs.Length];
            for (var i = 0; i < _attrs.Length; i++)
            {
                var name = ResourceTable.GetAttributeName(_attrs[i]);
                if (name != null && set != null) _values[i] = AttributeSets.FindValue(set, name);
            }
        }

        public int Length() => _attrs.Length;

        public int IndexCount => _values.Count(v => v != null);

        public int GetIndex(int at)
        {
            var seen = 0;
            for (var i = 0; i < _values.Length; i++)
            {
                if (_values[i] == null) continue;
                if (seen++ == at) return i;
            }
            return -1;
        }

        public bool HasValue(int index) => index >= 0 && index < _values.Length && _values[index] != null;

        public string GetString(int index) => HasValue(index) ? ResourceTable.ResolveText(_values[index]) : null;

        public string GetNonResourceString(int index) => HasValue(index) ? _values[index] : null;

        public int GetResourceId(int index, int defValue)
        {
            if (!HasValue(index)) return defValue;
            var id = ResourceTable.ResolveReference(_values[index]);
            return id != 0 ? id : defValue;
        }

        public bool GetBoolean(int index, bool defValue)
        {
            if (!HasValue(index)) return defValue;
            var text = ResourceTable.ResolveText(_values[index]);
            return bool.TryParse(text, out var b) ? b : defValue;
        }

        public int GetInt(int index, int defValue)
        {
            if (!HasValue(index)) return defValue;
            return int.TryParse(ResourceTable.ResolveText(_values[index]), out var i) ? i : defValue;
        }

        public int GetInteger(int index, int defValue) => GetInt(index, defValue);

        /// <summary>
        /// Does nothing, so values stay readable afterwards; Android throws when a TypedArray is
        /// recycled twice.
        /// </summary>
        public void Recycle() { }
    }

    /// <summary>Files under the app's Assets/ folder.</summary>
    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        public Stream Open(string fileName)
        {
            var path = Path.Combine(Emulator.AppDirectory, "Assets", fileName);
            if (!File.Exists(path)) throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(path);
        }

        public string[] List(string path)
        {
            var dir = Path.Combine(Emulator.AppDirectory, "Assets", path ?? "");
            return Directory.Exists(dir) ? Directory.GetFileSystemEntries(dir).Select(Path.GetFileName).ToArray() : new string[0];
        }

        internal bool Exists(string fileName) => File.Exists(Path.Combine(Emulator.AppDirectory, "Assets", fileName));
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        Nosensor = 5,
        SensorLandscape = 6,
        SensorPortrait = 7,
        ReverseLandscape = 8,
        ReversePortrait = 9,
        FullSensor = 10,
        Locked = 14,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    [Flags]
    public enum ConfigChanges
    {
        Mcc = 0x0001,
        Mnc = 0x0002,
        Locale = 0x0004,
        Touchscreen = 0x0008,
        Keyboard = 0x0010,
        KeyboardHidden = 0x0020,
        Navigation = 0x0040,
        Orientation = 0x0080,
        ScreenLayout = 0x0100,
        UiMode = 0x0200,
        ScreenSize = 0x0400,
        SmallestScreenSize = 0x0800,
        Density = 0x1000,
        LayoutDirection = 0x2000,
        FontScale = 0x40000000,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
        /// <summary>
        /// Just VersionCode here; Android also puts the major version code in the upper 32 bits.
        /// </summary>
        public long LongVersionCode => VersionCode;
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }

        /// <summary>The app's own package (from its AndroidManifest.xml when the build copied it, else its assembly version).</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Only the app's own package is known, where Android answers for any installed
            // package; the flags are ignored, so no activities or metadata are filled in as
            // Android does when they are asked for.
            if (packageName != Emulator.PackageName) throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = Emulator.VersionName, VersionCode = Emulator.VersionCode };
        }
    }
}
