// Stand-in for Android's resource table (aapt + AssetManager): ids from the app's generated Resource class, values and layout files from its Resources/ folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.Content.Res;
using Android.Graphics;

namespace Android.Emulation
{
    /// <summary>
    /// Maps resource ids to names and back (by reflecting over the app's <c>Resource</c> class, as the
    /// Xamarin build generates it) and reads values, layouts and menus from <c>Resources/</c> in the
    /// app's folder, choosing qualified folders (sw600dp, large, port, v21, de...) as the device's
    /// configuration asks.
    /// </summary>
    public static class ResourceTable
    {
        private static readonly object Lock = new object();

        // Nested class of the generated Resource class -> resource type used in XML ("@string/...").
        private static readonly Dictionary<string, string> ClassToType = new Dictionary<string, string>
        {
            ["Animation"] = "anim", ["Animator"] = "animator", ["Array"] = "array", ["Attribute"] = "attr",
            ["Boolean"] = "bool", ["Color"] = "color", ["Dimension"] = "dimen", ["Drawable"] = "drawable",
            ["Font"] = "font", ["Id"] = "id", ["Integer"] = "integer", ["Interpolator"] = "interpolator",
            ["Layout"] = "layout", ["Menu"] = "menu", ["Mipmap"] = "mipmap", ["Plurals"] = "plurals",
            ["Raw"] = "raw", ["String"] = "string", ["Style"] = "style", ["Transition"] = "transition",
            ["Xml"] = "xml",
        };

        private static readonly Dictionary<int, (string Type, string Name)> ById = new Dictionary<int, (string, string)>();
        private static readonly Dictionary<(string Type, string Name), int> ByName = new Dictionary<(string, string), int>();
        private static readonly Dictionary<string, int[]> Styleables = new Dictionary<string, int[]>();
        private static int _nextSyntheticId = 0x7f7f0000;

        // Values (type, name) -> raw text; arrays name -> items.
        private static Dictionary<(string Type, string Name), string> _values;
        private static Dictionary<string, List<string>> _arrays;
        private static string _valuesKey;

        /// <summary>The generated Resource class of the app, if found.</summary>
        public static Type ResourceClass { get; private set; }

        // Android framework resources the app refers to (android.R).
        private static readonly Dictionary<(string Type, string Name), int> AndroidIds = new Dictionary<(string, string), int>
        {
            // Only these framework resources are known here: any other android name gives 0 from
            // GetAndroidId and GetIdentifier, while Android resolves every public framework
            // resource by name.
            [("id", "home")] = 16908332, [("id", "content")] = 16908290, [("id", "list")] = 16908298,
            [("id", "empty")] = 16908292, [("id", "text1")] = 16908308, [("id", "text2")] = 16908309,
            [("id", "title")] = 16908310, [("id", "message")] = 16908299, [("id", "button1")] = 16908313,
            [("id", "button2")] = 16908314, [("id", "button3")] = 16908315, [("id", "icon")] = 16908294,
            [("id", "action_bar_title")] = 16909290, [("id", "action_bar_subtitle")] = 16909291, [("id", "tabhost")] = 16908306,
            [("string", "yes")] = 17039379, [("string", "no")] = 17039369, [("string", "ok")] = 17039370,
            [("string", "cancel")] = 17039360, [("string", "copy")] = 17039361,
            [("layout", "simple_spinner_item")] = 17367048, [("layout", "simple_spinner_dropdown_item")] = 17367049,
            [("layout", "simple_list_item_1")] = 17367043, [("layout", "simple_list_item_2")] = 17367044,
            [("color", "white")] = 17170443, [("color", "black")] = 17170444, [("color", "transparent")] = 17170445,
            [("drawable", "ic_menu_add")] = 17301555, [("drawable", "ic_dialog_alert")] = 17301543,
        };

        /// <summary>
        /// Framework strings are fixed English text here, whereas Android returns them in the
        /// device's language.
        /// </summary>
        private static readonly Dictionary<string, string> AndroidStrings = new Dictionary<string, string>
        {
            ["yes"] = "Yes", ["no"] = "No", ["ok"] = "OK", ["cancel"] = "Cancel", ["copy"] = "Copy",
        };

        private static readonly Dictionary<string, Color> AndroidColors = new Dictionary<string, Color>
        {
            ["white"] = Color.White, ["black"] = Color.Black, ["transparent"] = Color.Transparent,
        };

        private static readonly Dictionary<int, (string Type, string Name)> AndroidById =
            AndroidIds.ToDictionary(p => p.Value, p => p.Key);

        /// <summary>Reads the ids of the app's Resource class (called by <see cref="Emulator.Boot(Assembly)"/>).</summary>
        public static void Load(Assembly appAssembly)
        {
            lock (Lock)
            {
                ById.Clear();
                ByName.Clear();
                Styleables.Clear();
                _values = null;
                ResourceClass = FindResourceClass(appAssembly);
                if (ResourceClass == null) return;
                foreach (var nested in ResourceClass.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (nested.Name == "Styleable")
                    {
                        foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                            if (field.FieldType == typeof(int[])) Styleables[field.Name] = (int[])field.GetValue(null);
                        continue;
                    }
                    if (!ClassToType.TryGetValue(nested.Name, out var type)) type = nested.Name.ToLowerInvariant();
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        if (field.FieldType != typeof(int)) continue;
                        var id = (int)field.GetValue(null);
                        ByName[(type, field.Name)] = id;
                        if (!ById.ContainsKey(id)) ById[id] = (type, field.Name);
                    }
                }
            }
        }

        private static Type FindResourceClass(Assembly assembly)
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            var candidates = types.Where(t => t.Name == "Resource" && t.DeclaringType == null &&
                                              t.GetNestedType("Layout", BindingFlags.Public | BindingFlags.NonPublic) != null).ToList();
            return candidates.OrderBy(t => t.Namespace == assembly.GetName().Name ? 0 : 1).ThenBy(t => (t.Namespace ?? "").Length).FirstOrDefault();
        }

        /// <summary>The styleable int[] of that name in the app's Resource class, or null.</summary>
        public static int[] GetStyleable(string name)
        {
            lock (Lock) return Styleables.TryGetValue(name, out var value) ? value : null;
        }

        /// <summary>The id of an app resource, e.g. GetId("id", "txtUsername"), or 0.</summary>
        public static int GetId(string type, string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            lock (Lock)
            {
                if (ByName.TryGetValue((type, name), out var id)) return id;
                var fieldName = name.Replace('.', '_');
                return ByName.TryGetValue((type, fieldName), out id) ? id : 0;
            }
        }

        /// <summary>The id of an app resource, allocating one that is not in the Resource class (e.g. "@+id/x" the build missed).</summary>
        public static int GetOrAddId(string type, string name)
        {
            var id = GetId(type, name);
            if (id != 0) return id;
            lock (Lock)
            {
                while (ById.ContainsKey(_nextSyntheticId)) _nextSyntheticId++;
                // A name missing from the Resource class gets a new id at run time, counting up
                // from 0x7f7f0000 and skipping ids in use. On Android every resource id is fixed
                // at build time and nothing is allocated while the app runs.
                id = _nextSyntheticId++;
                ById[id] = (type, name);
                ByName[(type, name)] = id;
                return id;
            }
        }

        public static string GetName(int id)
        {
            lock (Lock)
            {
                if (ById.TryGetValue(id, out var entry)) return entry.Name;
            }
            return AndroidById.TryGetValue(id, out var android) ? android.Name : null;
        }

        public static string GetTypeName(int id)
        {
            lock (Lock)
            {
                if (ById.TryGetValue(id, out var entry)) return entry.Type;
            }
            return AndroidById.TryGetValue(id, out var android) ? android.Type : null;
        }

        /// <summary>The name of an attribute id ("MvxItemTemplate"), or null.</summary>
        public static string GetAttributeName(int id)
        {
            lock (Lock) return ById.TryGetValue(id, out var entry) && entry.Type == "attr" ? entry.Name : null;
        }

        public static bool IsAndroid(int id) => AndroidById.ContainsKey(id);

        public static int GetAndroidId(string type, string name) => AndroidIds.TryGetValue((type, name), out var id) ? id : 0;

        public static int GetIdentifier(string name, string defType, string defPackage)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            name = name.TrimStart('@', '+');
            var package = defPackage;
            var colon = name.IndexOf(':');
            if (colon >= 0) { package = name.Substring(0, colon); name = name.Substring(colon + 1); }
            var type = defType;
            var slash = name.IndexOf('/');
            if (slash >= 0) { type = name.Substring(0, slash); name = name.Substring(slash + 1); }
            if (package == "android") return GetAndroidId(type, name);
            return GetId(type, name);
        }

        /// <summary>"@+id/x", "@string/y", "@android:id/home" to an id; 0 when not a known reference.</summary>
        public static int ResolveReference(string value)
        {
            if (string.IsNullOrEmpty(value) || (value[0] != '@' && value[0] != '?')) return 0;
            var body = value.Substring(1).TrimStart('+');
            var android = false;
            if (body.StartsWith("android:")) { android = true; body = body.Substring(8); }
            var slash = body.IndexOf('/');
            if (slash < 0) return 0;
            var type = body.Substring(0, slash);
            var name = body.Substring(slash + 1);
            if (android) return GetAndroidId(type, name);
            if (type == "id" && value.StartsWith("@+")) return GetOrAddId("id", name);
            return GetId(type, name);
        }

        // ---------------------------------------------------------------- values

        private static void EnsureValues()
        {
            var key = ConfigurationKey;
            if (_values != null && _valuesKey == key) return;
            var values = new Dictionary<(string, string), string>();
            var arrays = new Dictionary<string, List<string>>();
            foreach (var dir in MatchingFolders("values").OrderBy(d => d.Score))
            {
                foreach (var file in Directory.GetFiles(dir.Path, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                {
                    XDocument doc;
                    try { doc = XDocument.Load(file, LoadOptions.PreserveWhitespace); }
                    catch (Exception e) { Emulator.Log("ResourceTable", "Cannot read " + file + ": " + e.Message); continue; }
                    if (doc.Root == null) continue;
                    foreach (var element in doc.Root.Elements())
                    {
                        var name = (string)element.Attribute("name");
                        if (name == null) continue;
                        var tag = element.Name.LocalName;
                        switch (tag)
                        {
                            case "string":
                            case "color":
                            case "bool":
                            case "integer":
                            case "dimen":
                            case "fraction":
                                values[(tag, name)] = element.Value;
                                break;
                            case "item":
                                var type = (string)element.Attribute("type");
                                if (type != null) values[(type, name)] = element.Value;
                                break;
                            case "string-array":
                            case "integer-array":
                            case "array":
                                arrays[name] = element.Elements().Where(e => e.Name.LocalName == "item").Select(e => e.Value).ToList();
                                break;
                            case "plurals":
                                // Only the "other" quantity, or the first item when there is none,
                                // is kept, so every count gets the same text; Android's
                                // getQuantityString picks the item that matches the quantity.
                                var other = element.Elements().FirstOrDefault(e => (string)e.Attribute("quantity") == "other") ?? element.Elements().FirstOrDefault();
                                if (other != null) values[("plurals", name)] = other.Value;
                                break;
                        }
                    }
                }
            }
            _values = values;
            _arrays = arrays;
            _valuesKey = key;
        }

        private static string ConfigurationKey => Emulator.IsTablet + "|" + Emulator.Locale + "|" + Emulator.SdkInt + "|" + Emulator.AppDirectory;

        private static string Raw(string type, string name)
        {
            lock (Lock)
            {
                EnsureValues();
                return _values.TryGetValue((type, name), out var value) ? value : null;
            }
        }

        private static (string Type, string Name) Entry(int id, string expected)
        {
            lock (Lock)
            {
                if (ById.TryGetValue(id, out var entry)) return entry;
            }
            if (AndroidById.TryGetValue(id, out var android)) return ("android:" + android.Type, android.Name);
            throw new Resources.NotFoundException("String resource ID #0x" + id.ToString("x") + " (" + expected + ")");
        }

        public static string GetString(int id)
        {
            var entry = Entry(id, "string");
            if (entry.Type == "android:string")
                return AndroidStrings.TryGetValue(entry.Name, out var s) ? s : entry.Name;
            var raw = Raw(entry.Type == "plurals" ? "plurals" : "string", entry.Name);
            if (raw == null) throw new Resources.NotFoundException("String resource ID #0x" + id.ToString("x") + " (string/" + entry.Name + " is not in Resources/values)");
            return ResolveText(raw);
        }

        /// <summary>The text of a string value or of an "@string/x" reference, unescaped as aapt does.</summary>
        public static string ResolveText(string raw)
        {
            if (raw == null) return null;
            var trimmed = raw.Trim();
            if (trimmed.StartsWith("@string/") || trimmed.StartsWith("@android:string/"))
            {
                var id = ResolveReference(trimmed);
                if (id != 0) return GetString(id);
                var name = trimmed.Substring(trimmed.IndexOf('/') + 1);
                var value = Raw("string", name);
                if (value != null) return ResolveText(value);
                return trimmed;
            }
            return Unescape(raw);
        }

        internal static string Unescape(string raw)
        {
            var sb = new StringBuilder();
            var quoted = false;
            var lastWasSpace = false;
            var text = raw;
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    var n = text[++i];
                    switch (n)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            if (i + 4 < text.Length && int.TryParse(text.Substring(i + 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var code))
                            {
                                sb.Append((char)code);
                                i += 4;
                            }
                            break;
                        default: sb.Append(n); break;
                    }
                    lastWasSpace = false;
                    continue;
                }
                if (c == '"') { quoted = !quoted; continue; }
                if (!quoted && char.IsWhiteSpace(c))
                {
                    if (!lastWasSpace) sb.Append(' ');
                    lastWasSpace = true;
                    continue;
                }
                lastWasSpace = false;
                sb.Append(c);
            }
            var result = sb.ToString();
            return result.Trim(' ');
        }

        public static string[] GetStringArray(int id)
        {
            var entry = Entry(id, "array");
            List<string> items;
            lock (Lock)
            {
                EnsureValues();
                _arrays.TryGetValue(entry.Name, out items);
            }
            if (items == null) throw new Resources.NotFoundException("Array resource ID #0x" + id.ToString("x") + " (array/" + entry.Name + " is not in Resources/values)");
            return items.Select(ResolveText).ToArray();
        }

        /// <summary>The items of a string-array by name, or null.</summary>
        public static string[] GetStringArray(string name)
        {
            List<string> items;
            lock (Lock)
            {
                EnsureValues();
                _arrays.TryGetValue(name, out items);
            }
            return items?.Select(ResolveText).ToArray();
        }

        public static bool GetBoolean(int id)
        {
            var entry = Entry(id, "bool");
            var raw = ResolveValue("bool", entry.Name);
            if (raw == null) throw new Resources.NotFoundException("Boolean resource ID #0x" + id.ToString("x") + " (bool/" + entry.Name + " is not in Resources/values)");
            return raw.Trim().Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        public static int GetInteger(int id)
        {
            var entry = Entry(id, "integer");
            var raw = ResolveValue("integer", entry.Name);
            if (raw == null) throw new Resources.NotFoundException("Integer resource ID #0x" + id.ToString("x"));
            return int.Parse(raw.Trim(), CultureInfo.InvariantCulture);
        }

        public static Color GetColor(int id)
        {
            var entry = Entry(id, "color");
            if (entry.Type == "android:color") return AndroidColors.TryGetValue(entry.Name, out var c) ? c : Color.Black;
            var raw = ResolveValue("color", entry.Name);
            if (raw == null) throw new Resources.NotFoundException("Color resource ID #0x" + id.ToString("x") + " (color/" + entry.Name + " is not in Resources/values)");
            return ParseColorValue(raw);
        }

        /// <summary>A color value: "#RGB", "#ARGB", "#RRGGBB", "#AARRGGBB", "@color/x" or "@android:color/x".</summary>
        public static Color ParseColorValue(string raw)
        {
            raw = raw?.Trim();
            if (string.IsNullOrEmpty(raw)) return Color.Transparent;
            if (raw.StartsWith("@android:color/"))
                return AndroidColors.TryGetValue(raw.Substring(15), out var c) ? c : Color.Black;
            if (raw.StartsWith("@color/"))
            {
                var value = ResolveValue("color", raw.Substring(7));
                return value == null ? Color.Transparent : ParseColorValue(value);
            }
            return Color.ParseColor(raw);
        }

        public static float GetDimension(int id)
        {
            var entry = Entry(id, "dimen");
            var raw = ResolveValue("dimen", entry.Name);
            if (raw == null) throw new Resources.NotFoundException("Dimension resource ID #0x" + id.ToString("x"));
            return ParseDimension(raw);
        }

        /// <summary>"16dp", "12sp", "3px" to pixels for the device's density.</summary>
        public static float ParseDimension(string raw)
        {
            raw = raw?.Trim() ?? "";
            if (raw.StartsWith("@dimen/")) return ParseDimension(ResolveValue("dimen", raw.Substring(7)) ?? "0");
            var number = new string(raw.TakeWhile(ch => char.IsDigit(ch) || ch == '.' || ch == '-').ToArray());
            var unit = raw.Substring(number.Length);
            float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out var value);
            var density = Android.Util.DisplayMetrics.Current.Density;
            switch (unit)
            {
                case "dp":
                case "dip":
                // "sp" is scaled by the plain density and ignores the user's font scale, whereas
                // Android scales sp by scaledDensity.
                case "sp": return value * density;
                // Points, inches and millimetres assume 160 dots per inch per density unit, so
                // with density 2 one inch is 320 px. Android converts these units with the
                // screen's measured xdpi instead.
                case "pt": return value * density * 160f / 72f;
                case "in": return value * density * 160f;
                case "mm": return value * density * 160f / 25.4f;
                default: return value;
            }
        }

        private static string ResolveValue(string type, string name)
        {
            var raw = Raw(type, name);
            var guard = 0;
            while (raw != null && raw.Trim().StartsWith("@" + type + "/") && guard++ < 10)
                raw = Raw(type, raw.Trim().Substring(type.Length + 2));
            return raw;
        }

        // ---------------------------------------------------------------- files

        internal sealed class Folder
        {
            public string Path;
            public int Score;
        }

        /// <summary>Resources/&lt;kind&gt;[-qualifiers] folders that match the device, base folder first.</summary>
        internal static IEnumerable<Folder> MatchingFolders(string kind)
        {
            var root = System.IO.Path.Combine(Emulator.AppDirectory, "Resources");
            if (!Directory.Exists(root)) yield break;
            foreach (var dir in Directory.GetDirectories(root))
            {
                var name = System.IO.Path.GetFileName(dir);
                if (!name.Equals(kind, StringComparison.OrdinalIgnoreCase) &&
                    !name.StartsWith(kind + "-", StringComparison.OrdinalIgnoreCase)) continue;
                var qualifiers = name.Length > kind.Length ? name.Substring(kind.Length + 1).Split('-') : new string[0];
                var score = Score(qualifiers);
                if (score >= 0) yield return new Folder { Path = dir, Score = score };
            }
        }

        /// <summary>-1 when a qualifier does not match the device, else a rank (higher = more specific).</summary>
        private static int Score(string[] qualifiers)
        {
            // The device always counts as portrait: land folders never match, and port folders
            // always add rank. Every density folder also matches with the same rank of 1. Android
            // instead takes the current orientation and prefers the density nearest the screen's.
            var score = 0;
            var locale = (Emulator.Locale ?? "en-US").Split('-', '_');
            foreach (var raw in qualifiers)
            {
                var q = raw.ToLowerInvariant();
                if (q.Length == 2 && q.All(char.IsLetter))
                {
                    if (q != locale[0].ToLowerInvariant()) return -1;
                    score += 1000000;
                }
                else if (q.Length == 3 && q[0] == 'r' && q.Skip(1).All(char.IsLetter))
                {
                    if (locale.Length < 2 || q.Substring(1) != locale[1].ToLowerInvariant()) return -1;
                    score += 500000;
                }
                else if (q.StartsWith("sw") && q.EndsWith("dp") && int.TryParse(q.Substring(2, q.Length - 4), out var sw))
                {
                    // Screen sizes are fixed: a phone is 411 by 731 dp and a tablet is 800 by 1280
                    // dp. Android measures the real display instead.
                    if (sw > (Emulator.IsTablet ? 800 : 411)) return -1;
                    score += 100000 + sw;
                }
                else if ((q.StartsWith("w") || q.StartsWith("h")) && q.EndsWith("dp") && int.TryParse(q.Substring(1, q.Length - 3), out var wh))
                {
                    var size = q[0] == 'w' ? (Emulator.IsTablet ? 800 : 411) : (Emulator.IsTablet ? 1280 : 731);
                    if (wh > size) return -1;
                    score += 50000 + wh;
                }
                else if (q == "small") { score += 10000; }
                else if (q == "normal") { score += 20000; }
                else if (q == "large") { if (!Emulator.IsTablet) return -1; score += 30000; }
                else if (q == "xlarge") { if (!Emulator.IsTablet) return -1; score += 40000; }
                else if (q == "port") { score += 1000; }
                else if (q == "land") { return -1; }
                else if (q == "notnight" || q == "ldltr" || q == "notlong" || q == "notround" || q == "finger" || q == "nokeys") { score += 10; }
                else if (q.EndsWith("dpi")) { score += 1; }
                else if (q.StartsWith("v") && int.TryParse(q.Substring(1), out var v))
                {
                    if (v > (int)Emulator.SdkInt) return -1;
                    score += v;
                }
                else return -1;
            }
            return score;
        }

        /// <summary>The best matching Resources/&lt;kind&gt;*/&lt;name&gt;.xml, or null.</summary>
        public static string FindFile(string kind, string name)
        {
            foreach (var folder in MatchingFolders(kind).OrderByDescending(f => f.Score))
            {
                var path = System.IO.Path.Combine(folder.Path, name + ".xml");
                if (File.Exists(path)) return path;
                var match = Directory.GetFiles(folder.Path, "*.xml").FirstOrDefault(f => string.Equals(System.IO.Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
                if (match != null) return match;
            }
            return null;
        }

        /// <summary>The XML of a layout or menu resource by id.</summary>
        public static XDocument LoadXml(int id, string kind)
        {
            var name = GetName(id);
            if (name == null) throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " is not a " + kind + " of the app");
            var path = FindFile(kind, name);
            if (path == null) throw new Resources.NotFoundException("File res/" + kind + "/" + name + ".xml from resource ID #0x" + id.ToString("x") + " is not in " + System.IO.Path.Combine(Emulator.AppDirectory, "Resources"));
            return XDocument.Load(path);
        }
    }
}
