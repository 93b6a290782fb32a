// Stand-in for java.util / java.text bindings (Java.Util, Java.Text): Locale, TimeZone, Calendar, Date, Random, SimpleDateFormat.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        private static readonly Dictionary<string, string> LanguageNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["en"] = "English", ["de"] = "Deutsch", ["es"] = "español", ["fr"] = "français",
            ["it"] = "italiano", ["pt"] = "português", ["zh"] = "中文", ["nl"] = "Nederlands",
            ["ja"] = "日本語", ["ru"] = "русский", ["pl"] = "polski",
        };

        private static readonly Dictionary<string, string> CountryNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["en-US"] = "United States", ["en-GB"] = "United Kingdom", ["de-DE"] = "Deutschland", ["es-ES"] = "España",
            ["fr-FR"] = "France", ["it-IT"] = "Italia", ["pt-BR"] = "Brasil", ["pt-PT"] = "Portugal", ["zh-CN"] = "中国",
        };

        public Locale(string language) : this(language, "") { }
        public Locale(string language, string country)
        {
            Language = (language ?? "").ToLowerInvariant();
            Country = (country ?? "").ToUpperInvariant();
        }

        /// <summary>The device's locale; set from <see cref="Android.Emulation.Emulator.Locale"/>.</summary>
        public static Locale Default
        {
            get
            {
                var tag = Android.Emulation.Emulator.Locale ?? "en-US";
                var parts = tag.Split('-', '_');
                return new Locale(parts[0], parts.Length > 1 ? parts[1] : "");
            }
        }

        public string Language { get; }
        public string Country { get; }

        /// <summary>
        /// Java names the language in inLocale's language. This stub ignores inLocale and gives the
        /// language's own name.
        /// </summary>
        public string GetDisplayLanguage(Locale inLocale)
        {
            if (LanguageNames.TryGetValue(Language, out var name)) return name;
            try { return CultureInfo.GetCultureInfo(Language).NativeName; } catch { return Language; }
        }

        public string GetDisplayName(Locale inLocale)
        {
            var language = GetDisplayLanguage(inLocale);
            if (string.IsNullOrEmpty(Country)) return language;
            if (!CountryNames.TryGetValue(Language + "-" + Country, out var country)) country = Country;
            return language + " (" + country + ")";
        }

        public string DisplayLanguage => GetDisplayLanguage(this);
        public string DisplayName => GetDisplayName(this);

        public override string ToString() => string.IsNullOrEmpty(Country) ? Language : Language + "_" + Country;
    }

    public enum TimeZoneStyle
    {
        Short = 0,
        Long = 1,
    }

    public class TimeZone : Java.Lang.Object
    {
        private readonly TimeZoneInfo _zone;
        private TimeZone(TimeZoneInfo zone) { _zone = zone; }

        public static TimeZone Default => new TimeZone(TimeZoneInfo.Local);

        public string ID => _zone.Id;
        public string DisplayName => GetDisplayName(false, TimeZoneStyle.Long);

        public string GetDisplayName(bool daylight, TimeZoneStyle style)
        {
            if (style == TimeZoneStyle.Long)
                return daylight ? _zone.DaylightName : _zone.StandardName;
            // Java uses the zone's real daylight saving amount, but this stub always adds one
            // hour.
            var offset = _zone.BaseUtcOffset + (daylight ? TimeSpan.FromHours(1) : TimeSpan.Zero);
            var sign = offset < TimeSpan.Zero ? "-" : "+";
            offset = offset.Duration();
            return $"GMT{sign}{offset.Hours:00}:{offset.Minutes:00}";
        }
    }

    /// <summary>java.util.Date: Year counts from 1900 and Month from 0, as in Java.</summary>
    public class Date : Java.Lang.Object
    {
        public Date() : this(DateTime.Now) { }
        public Date(long milliseconds) : this(DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).LocalDateTime) { }
        public Date(DateTime value) { Value = value; }

        internal DateTime Value { get; }

        public int Year => Value.Year - 1900;
        public int Month => Value.Month - 1;
        public int Day => (int)Value.DayOfWeek;
        public int Hours => Value.Hour;
        public int Minutes => Value.Minute;
        public int Seconds => Value.Second;
        public long Time => new DateTimeOffset(Value).ToUnixTimeMilliseconds();
        public int GetDate() => Value.Day;

        public override string ToString() => Value.ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture);
    }

    public class Calendar : Java.Lang.Object
    {
        private DateTime _value;
        private Calendar(DateTime value) { _value = value; }

        public static Calendar Instance => new Calendar(DateTime.Now);
        public static Calendar GetInstance(Locale locale) => new Calendar(DateTime.Now);

        public Java.Util.Date Time
        {
            get => new Java.Util.Date(_value);
            set => _value = value?.Value ?? DateTime.Now;
        }

        public long TimeInMillis => new DateTimeOffset(_value).ToUnixTimeMilliseconds();
    }

    public class Random : Java.Lang.Object
    {
        private readonly System.Random _random;
        public Random() { _random = new System.Random(); }
        /// <summary>
        /// The sequence differs from Java's Random with the same seed, and the seed is cut to 32
        /// bits.
        /// </summary>
        public Random(long seed) { _random = new System.Random((int)seed); }
        public int NextInt() => _random.Next();
        public int NextInt(int bound) => _random.Next(bound);
        public bool NextBoolean() => _random.Next(2) == 1;
    }
}

namespace Java.Util.Jar
{
    /// <summary>java.util.jar.Attributes; imported statically by the app but none of its members are used.</summary>
    public class Attributes : Java.Lang.Object
    {
    }
}

namespace Java.Util.Functions
{
    public interface IFunction
    {
        Java.Lang.Object Apply(Java.Lang.Object t);
    }
}

namespace Java.Nio.FileNio
{
    /// <summary>java.nio.file.Files; imported by the app but none of its members are used.</summary>
    public static class Files
    {
    }
}

namespace Java.Text
{
    public abstract class DateFormat : Java.Lang.Object
    {
        public abstract string Format(Java.Util.Date date);
    }

    /// <summary>java.text.SimpleDateFormat for the patterns the app uses (dd, MM, MMM, yyyy, HH, mm, ss).</summary>
    public class SimpleDateFormat : DateFormat
    {
        private readonly string _pattern;
        public SimpleDateFormat(string pattern) { _pattern = pattern; }
        /// <summary>
        /// The locale is ignored, so month and day names always come from the invariant culture.
        /// </summary>
        public SimpleDateFormat(string pattern, Java.Util.Locale locale) { _pattern = pattern; }

        public override string Format(Java.Util.Date date)
        {
            var format = _pattern.Replace("'", "\\'").Replace("a", "tt").Replace("E", "ddd").Replace("S", "f");
            return date.Value.ToString(format, CultureInfo.InvariantCulture);
        }

        public Java.Util.Date Parse(string text)
        {
            return new Java.Util.Date(DateTime.ParseExact(text, _pattern, CultureInfo.InvariantCulture));
        }
    }
}
