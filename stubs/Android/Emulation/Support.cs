// Stand-in helpers for Android runtime pieces: Java string formatting, layout attribute sets, shared preferences files, media files, cursors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Android.Content;
using Android.Database;
using Android.Util;

namespace Android.Emulation
{
    /// <summary>java.util.Formatter for the conversions resource strings use (%s %d %f %x %c %b %% %n, with %1$ indexes).</summary>
    public static class JavaFormat
    {
        /// <summary>
        /// Unlike java.util.Formatter, this method never throws for a bad spec: a lone trailing '%'
        /// is kept as text, an unknown conversion letter is treated like %s, the '+' and '(' flags
        /// are ignored, and %c prints the argument's text (65 gives "65", where Java gives "A").
        /// </summary>
        public static string Format(string format, object[] args)
        {
            if (format == null) return null;
            args = args ?? new object[0];
            var sb = new StringBuilder();
            var next = 0;
            for (var i = 0; i < format.Length; i++)
            {
                var c = format[i];
                if (c != '%' || i + 1 >= format.Length) { sb.Append(c); continue; }
                var start = i;
                var j = i + 1;
                int? index = null;
                var digits = new string(format.Skip(j).TakeWhile(char.IsDigit).ToArray());
                if (digits.Length > 0 && j + digits.Length < format.Length && format[j + digits.Length] == '$')
                {
                    index = int.Parse(digits, CultureInfo.InvariantCulture) - 1;
                    j += digits.Length + 1;
                }
                var flags = new string(format.Skip(j).TakeWhile(ch => "-#+ 0,(".IndexOf(ch) >= 0).ToArray());
                j += flags.Length;
                var width = new string(format.Skip(j).TakeWhile(char.IsDigit).ToArray());
                j += width.Length;
                string precision = null;
                if (j < format.Length && format[j] == '.')
                {
                    precision = new string(format.Skip(j + 1).TakeWhile(char.IsDigit).ToArray());
                    j += 1 + precision.Length;
                }
                if (j >= format.Length) { sb.Append(format.Substring(start)); break; }
                var conversion = format[j];
                i = j;
                if (conversion == '%') { sb.Append('%'); continue; }
                if (conversion == 'n') { sb.Append('\n'); continue; }
                var argIndex = index ?? next++;
                // A missing argument or an index out of range copies the spec unchanged, e.g.
                // "%2$s" with one argument stays "%2$s"; Java throws
                // MissingFormatArgumentException instead.
                if (argIndex < 0 || argIndex >= args.Length)
                {
                    sb.Append(format, start, j - start + 1);
                    continue;
                }
                var arg = args[argIndex];
                string text;
                switch (char.ToLowerInvariant(conversion))
                {
                    case 'd':
                        text = Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString(flags.Contains(",") ? "N0" : "D", CultureInfo.InvariantCulture);
                        break;
                    case 'f':
                        text = Convert.ToDouble(arg, CultureInfo.InvariantCulture).ToString((flags.Contains(",") ? "N" : "F") + (precision ?? "6"), CultureInfo.InvariantCulture);
                        break;
                    case 'x':
                        // Ints are widened to long first, so %x of -1 gives "ffffffffffffffff",
                        // where Java gives "ffffffff" for an Integer.
                        text = Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString("x", CultureInfo.InvariantCulture);
                        break;
                    case 'b':
                        text = arg == null ? "false" : arg is bool b ? (b ? "true" : "false") : "true";
                        break;
                    default:
                        text = arg?.ToString() ?? "null";
                        if (precision != null && int.TryParse(precision, out var p) && p < text.Length) text = text.Substring(0, p);
                        break;
                }
                if (char.IsUpper(conversion)) text = text.ToUpperInvariant();
                if (int.TryParse(width, out var w) && text.Length < w)
                    text = flags.Contains("-") ? text.PadRight(w) : text.PadLeft(w, flags.Contains("0") ? '0' : ' ');
                sb.Append(text);
            }
            return sb.ToString();
        }
    }

    /// <summary>The attributes of one layout XML element, as an <see cref="IAttributeSet"/>.</summary>
    public class LayoutAttributeSet : Java.Lang.Object, IAttributeSet
    {
        public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
        public const string AutoNamespace = "http://schemas.android.com/apk/res-auto";

        private readonly List<(string Namespace, string Name, string Value)> _attributes;

        public LayoutAttributeSet(XElement element, string layoutName)
        {
            ElementName = element.Name.LocalName;
            LayoutName = layoutName;
            _attributes = element.Attributes()
                .Where(a => !a.IsNamespaceDeclaration)
                .Select(a => (a.Name.NamespaceName, a.Name.LocalName, a.Value))
                .ToList();
        }

        public LayoutAttributeSet(IEnumerable<(string Namespace, string Name, string Value)> attributes, string elementName = null)
        {
            ElementName = elementName;
            _attributes = attributes.ToList();
        }

        /// <summary>The element's tag, e.g. "TextView" or "MvvmCross.Platforms.Android.Binding.Views.MvxListView".</summary>
        public string ElementName { get; }

        /// <summary>The layout file the element came from.</summary>
        public string LayoutName { get; }

        public IReadOnlyList<(string Namespace, string Name, string Value)> Attributes => _attributes;

        public int AttributeCount => _attributes.Count;
        public string GetAttributeName(int index) => _attributes[index].Name;
        public string GetAttributeNamespace(int index) => _attributes[index].Namespace;
        public string GetAttributeValue(int index) => _attributes[index].Value;

        public string GetAttributeValue(string namespaceUri, string name)
        {
            foreach (var a in _attributes)
                if (a.Name == name && (namespaceUri == null || a.Namespace == namespaceUri)) return a.Value;
            return null;
        }

        /// <summary>The value of an android: attribute ("id", "text"...), or null.</summary>
        public string Android(string name) => GetAttributeValue(AndroidNamespace, name);

        /// <summary>The value of an attribute of any namespace other than android: (e.g. "MvxBind" in local:), or null.</summary>
        public string App(string name)
        {
            foreach (var a in _attributes)
                if (a.Name == name && a.Namespace != AndroidNamespace) return a.Value;
            return null;
        }

        public int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue)
        {
            var value = GetAttributeValue(namespaceUri, attribute);
            var id = ResourceTable.ResolveReference(value);
            return id != 0 ? id : defaultValue;
        }

        public int GetAttributeResourceValue(int index, int defaultValue)
        {
            var id = ResourceTable.ResolveReference(GetAttributeValue(index));
            return id != 0 ? id : defaultValue;
        }

        public bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue)
        {
            var value = ResourceTable.ResolveText(GetAttributeValue(namespaceUri, attribute));
            return bool.TryParse(value, out var b) ? b : defaultValue;
        }

        public int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue)
        {
            var value = ResourceTable.ResolveText(GetAttributeValue(namespaceUri, attribute));
            return int.TryParse(value, out var i) ? i : defaultValue;
        }

        public string IdAttribute => Android("id");
        public string ClassAttribute => GetAttributeValue(null, "class");
        public string StyleAttribute => GetAttributeValue(null, "style");
        public string PositionDescription => (LayoutName ?? "?") + ": <" + ElementName + ">";
    }

    internal static class AttributeSets
    {
        /// <summary>The value of an attribute by local name, preferring app (non-android) namespaces.</summary>
        public static string FindValue(IAttributeSet set, string name)
        {
            if (set is LayoutAttributeSet layout) return layout.App(name) ?? layout.Android(name);
            for (var i = 0; i < set.AttributeCount; i++)
            {
                var attribute = set.GetAttributeName(i);
                var colon = attribute.IndexOf(':');
                if (colon >= 0) attribute = attribute.Substring(colon + 1);
                if (attribute == name) return set.GetAttributeValue(i);
            }
            return null;
        }
    }

    /// <summary>SharedPreferences files in &lt;data&gt;/shared_prefs, in Android's XML format.</summary>
    internal sealed class SharedPreferencesStore : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferencesStore> Open = new Dictionary<string, SharedPreferencesStore>();
        private static string _openFor;
        private readonly object _lock = new object();
        private readonly string _path;
        private readonly Dictionary<string, object> _values;

        public static ISharedPreferences Get(string name)
        {
            lock (Open)
            {
                if (_openFor != Emulator.DataDirectory) { Open.Clear(); _openFor = Emulator.DataDirectory; }
                if (!Open.TryGetValue(name, out var store))
                {
                    store = new SharedPreferencesStore(Path.Combine(Emulator.DataDirectory, "shared_prefs", name + ".xml"));
                    Open[name] = store;
                }
                return store;
            }
        }

        private SharedPreferencesStore(string path)
        {
            _path = path;
            _values = Read(path);
        }

        private static Dictionary<string, object> Read(string path)
        {
            var values = new Dictionary<string, object>();
            if (!File.Exists(path)) return values;
            try
            {
                var doc = XDocument.Load(path);
                foreach (var e in doc.Root?.Elements() ?? Enumerable.Empty<XElement>())
                {
                    var name = (string)e.Attribute("name");
                    if (name == null) continue;
                    var value = (string)e.Attribute("value");
                    switch (e.Name.LocalName)
                    {
                        case "string": values[name] = e.Value; break;
                        case "boolean": values[name] = value == "true"; break;
                        case "int": values[name] = int.Parse(value, CultureInfo.InvariantCulture); break;
                        case "long": values[name] = long.Parse(value, CultureInfo.InvariantCulture); break;
                        case "float": values[name] = float.Parse(value, CultureInfo.InvariantCulture); break;
                        case "set": values[name] = e.Elements().Select(s => s.Value).ToList(); break;
                    }
                }
            }
            catch (Exception ex)
            {
                Emulator.Log("SharedPreferences", "Cannot read " + path + ": " + ex.Message);
            }
            return values;
        }

        private void Write()
        {
            var root = new XElement("map");
            foreach (var pair in _values.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                switch (pair.Value)
                {
                    case string s: root.Add(new XElement("string", new XAttribute("name", pair.Key), s)); break;
                    case bool b: root.Add(new XElement("boolean", new XAttribute("name", pair.Key), new XAttribute("value", b ? "true" : "false"))); break;
                    case int i: root.Add(new XElement("int", new XAttribute("name", pair.Key), new XAttribute("value", i.ToString(CultureInfo.InvariantCulture)))); break;
                    case long l: root.Add(new XElement("long", new XAttribute("name", pair.Key), new XAttribute("value", l.ToString(CultureInfo.InvariantCulture)))); break;
                    case float f: root.Add(new XElement("float", new XAttribute("name", pair.Key), new XAttribute("value", f.ToString(CultureInfo.InvariantCulture)))); break;
                    case IEnumerable<string> set: root.Add(new XElement("set", new XAttribute("name", pair.Key), set.Select(x => new XElement("string", x)))); break;
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            var temp = _path + ".tmp";
            new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root).Save(temp);
            File.Copy(temp, _path, true);
            File.Delete(temp);
        }

        public IDictionary<string, object> All { get { lock (_lock) return new Dictionary<string, object>(_values); } }
        public bool Contains(string key) { lock (_lock) return _values.ContainsKey(key); }
        /// <summary>
        /// A value stored as another type gives the default here, e.g. GetInt on a key holding a
        /// long; Android's SharedPreferences throws ClassCastException in that case.
        /// </summary>
        private T Value<T>(string key, T defValue) { lock (_lock) return _values.TryGetValue(key, out var v) && v is T t ? t : defValue; }
        public bool GetBoolean(string key, bool defValue) => Value(key, defValue);
        public float GetFloat(string key, float defValue) => Value(key, defValue);
        public int GetInt(string key, int defValue) => Value(key, defValue);
        public long GetLong(string key, long defValue) => Value(key, defValue);
        public string GetString(string key, string defValue) => Value(key, defValue);
        public ICollection<string> GetStringSet(string key, ICollection<string> defValues) { lock (_lock) return _values.TryGetValue(key, out var v) && v is List<string> l ? l.ToList() : defValues; }
        public ISharedPreferencesEditor Edit() => new Editor(this);

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferencesStore _store;
            private readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            private readonly HashSet<string> _removed = new HashSet<string>();
            private bool _clear;
            private static readonly object Removed = new object();

            public Editor(SharedPreferencesStore store) { _store = store; }

            private ISharedPreferencesEditor Put(string key, object value) { lock (_changes) { _changes[key] = value; _removed.Remove(key); } return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => value == null ? Remove(key) : Put(key, value);
            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => values == null ? Remove(key) : Put(key, values.ToList());
            public ISharedPreferencesEditor Remove(string key) { lock (_changes) { _changes.Remove(key); _removed.Add(key); } return this; }
            public ISharedPreferencesEditor Clear() { lock (_changes) _clear = true; return this; }

            public bool Commit()
            {
                lock (_store._lock)
                {
                    lock (_changes)
                    {
                        if (_clear) _store._values.Clear();
                        foreach (var key in _removed) _store._values.Remove(key);
                        foreach (var pair in _changes) _store._values[pair.Key] = pair.Value;
                        _changes.Clear();
                        _removed.Clear();
                        _clear = false;
                    }
                    try { _store.Write(); return true; }
                    catch (Exception e) { Emulator.Log("SharedPreferences", "Cannot write " + _store._path + ": " + e.Message); return false; }
                }
            }

            /// <summary>
            /// Apply writes the file at once on the calling thread, exactly as Commit does;
            /// Android's apply updates memory and writes the file in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }

    /// <summary>Images the device hands to the app (e.g. as the answer to ACTION_PICK), by content URI.</summary>
    public static class MediaFiles
    {
        private static readonly Dictionary<string, string> Paths = new Dictionary<string, string>();

        /// <summary>Makes a content:// URI for a file on the host, as the media store would.</summary>
        public static Android.Net.Uri Add(string path)
        {
            lock (Paths)
            {
                var uri = "content://media/external/images/media/" + (Paths.Count + 1);
                Paths[uri] = Path.GetFullPath(path);
                return Android.Net.Uri.Parse(uri);
            }
        }

        internal static string PathFor(Android.Net.Uri uri)
        {
            var text = uri?.ToString();
            if (text == null) return null;
            lock (Paths)
            {
                if (Paths.TryGetValue(text, out var path)) return path;
            }
            if (text.StartsWith("file://")) return new System.Uri(text).LocalPath;
            return null;
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }
        int ColumnCount { get; }
        bool MoveToFirst();
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        void Close();
    }

    internal sealed class SimpleCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] _columns;
        private readonly List<object[]> _rows;
        private int _position = -1;

        public SimpleCursor(string[] columns, List<object[]> rows) { _columns = columns; _rows = rows; }

        public int Count => _rows.Count;
        public int ColumnCount => _columns.Length;
        public bool MoveToFirst() { _position = 0; return _rows.Count > 0; }
        public bool MoveToNext() { _position++; return _position < _rows.Count; }
        /// <summary>
        /// Exact, case-sensitive match only; Android's AbstractCursor also strips a "table." prefix
        /// and ignores case.
        /// </summary>
        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);
        public int GetColumnIndexOrThrow(string columnName)
        {
            var index = GetColumnIndex(columnName);
            // Android throws IllegalArgumentException with this message, not
            // IllegalStateException.
            if (index < 0) throw new Java.Lang.IllegalStateException("column '" + columnName + "' does not exist");
            return index;
        }

        private object Cell(int column)
        {
            // Android throws CursorIndexOutOfBoundsException with this message; here the type is
            // IllegalStateException.
            if (_position < 0 || _position >= _rows.Count) throw new Java.Lang.IllegalStateException("Index " + _position + " requested, with a size of " + _rows.Count);
            return _rows[_position][column];
        }

        public string GetString(int columnIndex) => Cell(columnIndex)?.ToString();
        public int GetInt(int columnIndex) => Convert.ToInt32(Cell(columnIndex) ?? 0, CultureInfo.InvariantCulture);
        public long GetLong(int columnIndex) => Convert.ToInt64(Cell(columnIndex) ?? 0, CultureInfo.InvariantCulture);
        public void Close() { }
    }
}
