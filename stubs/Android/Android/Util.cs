// Stand-in for Android.Util of Xamarin.Android: IAttributeSet, Log (kept in the device's logcat), DisplayMetrics, TypedValue.
using Android.Emulation;

namespace Android.Util
{
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
        int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue);
        int GetAttributeResourceValue(int index, int defaultValue);
        bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue);
        int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue);
        string IdAttribute { get; }
        string ClassAttribute { get; }
        string StyleAttribute { get; }
        string PositionDescription { get; }
    }

    public static class Log
    {
        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Debug(string tag, string format, params object[] args) => Write("D", tag, JavaFormat.Format(format, args));
        public static int Info(string tag, string format, params object[] args) => Write("I", tag, JavaFormat.Format(format, args));
        public static int Warn(string tag, string format, params object[] args) => Write("W", tag, JavaFormat.Format(format, args));
        public static int Error(string tag, string format, params object[] args) => Write("E", tag, JavaFormat.Format(format, args));

        private static int Write(string level, string tag, string msg)
        {
            Emulator.Log(tag, level + " " + msg);
            return msg?.Length ?? 0;
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        internal static DisplayMetrics Current => new DisplayMetrics();

        /// <summary>A 1280x800 dp tablet at density 2, or a 411x731 dp phone at density 2.625.</summary>
        public float Density => Emulator.IsTablet ? 2.0f : 2.625f;
        /// <summary>
        /// No font scale is applied, unlike Android, where ScaledDensity is density times the
        /// user's font scale, so Sp converts like Dip here.
        /// </summary>
        public float ScaledDensity => Density;
        public int DensityDpi => (int)(Density * 160);
        public int WidthPixels => Emulator.IsTablet ? 1600 : 1080;
        public int HeightPixels => Emulator.IsTablet ? 2560 : 1920;
        /// <summary>
        /// Both dpi values are the density bucket rather than the physical pixels per inch Android
        /// reports, so Pt, In and Mm conversions follow it.
        /// </summary>
        public float Xdpi => DensityDpi;
        public float Ydpi => DensityDpi;
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5,
    }

    public class TypedValue : Java.Lang.Object
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In: return value * metrics.Xdpi;
                case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
                default: return value;
            }
        }
    }
}
