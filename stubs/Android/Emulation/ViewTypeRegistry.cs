// Stand-in for Android's class lookup during layout inflation (ClassLoader + Xamarin type map): view class names to .NET types.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Emulation
{
    /// <summary>
    /// Finds the .NET type of a layout element name: a short name in the registered namespaces
    /// (Android.Widget, Android.Views, Android.Webkit, and those the app adds), a full .NET name, a
    /// Java name (by [Register] or Xamarin's lower-cased namespace), or a known AndroidX/support name.
    /// </summary>
    public static class ViewTypeRegistry
    {
        private static readonly object Lock = new object();
        private static readonly List<string> NamespacesList = new List<string> { "Android.Widget", "Android.Views", "Android.Webkit" };
        private static readonly List<Func<string, Type>> Resolvers = new List<Func<string, Type>>();
        private static readonly ConcurrentDictionary<string, Type> Cache = new ConcurrentDictionary<string, Type>();

        /// <summary>
        /// Several support and AndroidX names map to different plain widgets (CardView to
        /// FrameLayout, ConstraintLayout to RelativeLayout, NestedScrollView to ScrollView), so
        /// those layouts get that widget's behaviour rather than the named class's.
        /// </summary>
        private static readonly Dictionary<string, string> JavaNames = new Dictionary<string, string>
        {
            ["android.support.v4.widget.SwipeRefreshLayout"] = "AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout",
            ["androidx.swiperefreshlayout.widget.SwipeRefreshLayout"] = "AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout",
            ["android.support.v4.view.ViewPager"] = "AndroidX.ViewPager.Widget.ViewPager",
            ["androidx.viewpager.widget.ViewPager"] = "AndroidX.ViewPager.Widget.ViewPager",
            ["android.support.v4.widget.DrawerLayout"] = "AndroidX.DrawerLayout.Widget.DrawerLayout",
            ["androidx.drawerlayout.widget.DrawerLayout"] = "AndroidX.DrawerLayout.Widget.DrawerLayout",
            ["android.support.v7.widget.Toolbar"] = "AndroidX.AppCompat.Widget.Toolbar",
            ["androidx.appcompat.widget.Toolbar"] = "AndroidX.AppCompat.Widget.Toolbar",
            ["android.support.v7.widget.RecyclerView"] = "AndroidX.RecyclerView.Widget.RecyclerView",
            ["androidx.recyclerview.widget.RecyclerView"] = "AndroidX.RecyclerView.Widget.RecyclerView",
            ["android.support.v4.widget.NestedScrollView"] = "Android.Widget.ScrollView",
            ["androidx.core.widget.NestedScrollView"] = "Android.Widget.ScrollView",
            ["android.support.v7.widget.CardView"] = "Android.Widget.FrameLayout",
            ["androidx.cardview.widget.CardView"] = "Android.Widget.FrameLayout",
            ["android.support.constraint.ConstraintLayout"] = "Android.Widget.RelativeLayout",
            ["androidx.constraintlayout.widget.ConstraintLayout"] = "Android.Widget.RelativeLayout",
            ["android.support.v7.widget.SwitchCompat"] = "Android.Widget.Switch",
            ["androidx.appcompat.widget.SwitchCompat"] = "Android.Widget.Switch",
            ["androidx.appcompat.widget.AppCompatTextView"] = "Android.Widget.TextView",
            ["androidx.appcompat.widget.AppCompatButton"] = "Android.Widget.Button",
            ["androidx.appcompat.widget.AppCompatEditText"] = "Android.Widget.EditText",
            ["androidx.appcompat.widget.AppCompatImageView"] = "Android.Widget.ImageView",
            ["androidx.appcompat.widget.AppCompatCheckBox"] = "Android.Widget.CheckBox",
            ["androidx.appcompat.widget.AppCompatSpinner"] = "Android.Widget.Spinner",
        };

        /// <summary>Namespaces whose classes layouts may name by class name alone.</summary>
        public static IReadOnlyList<string> Namespaces { get { lock (Lock) return NamespacesList.ToList(); } }

        public static void AddNamespace(string ns)
        {
            lock (Lock)
            {
                if (!NamespacesList.Contains(ns)) NamespacesList.Add(ns);
                Cache.Clear();
            }
        }

        /// <summary>Adds a resolver consulted first (e.g. MvvmCross's "Mvx." names); it returns null for names it does not know.</summary>
        public static void AddResolver(Func<string, Type> resolver)
        {
            lock (Lock)
            {
                Resolvers.Add(resolver);
                Cache.Clear();
            }
        }

        public static Type Resolve(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (Cache.TryGetValue(name, out var cached)) return cached;
            var type = Find(name);
            if (type != null) Cache[name] = type;
            return type;
        }

        private static Type Find(string name)
        {
            List<Func<string, Type>> resolvers;
            List<string> namespaces;
            lock (Lock)
            {
                resolvers = Resolvers.ToList();
                namespaces = NamespacesList.ToList();
            }
            foreach (var resolver in resolvers)
            {
                var t = resolver(name);
                if (t != null) return t;
            }
            var assemblies = Assemblies();
            if (JavaNames.TryGetValue(name, out var mapped)) return ByFullName(assemblies, mapped);
            if (name.IndexOf('.') < 0)
            {
                foreach (var ns in namespaces)
                {
                    var t = ByFullName(assemblies, ns + "." + name);
                    if (t != null) return t;
                }
                return null;
            }
            var exact = ByFullName(assemblies, name);
            if (exact != null) return exact;
            foreach (var prefix in new[] { ("android.widget.", "Android.Widget."), ("android.view.", "Android.Views."), ("android.webkit.", "Android.Webkit.") })
                if (name.StartsWith(prefix.Item1)) return ByFullName(assemblies, prefix.Item2 + name.Substring(prefix.Item1.Length));
            foreach (var assembly in assemblies)
            {
                foreach (var t in Types(assembly))
                {
                    if (!typeof(View).IsAssignableFrom(t)) continue;
                    var register = t.GetCustomAttribute<RegisterAttribute>(false);
                    if (register != null && register.Name.Replace('/', '.') == name) return t;
                    if (string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase)) return t;
                    if (((t.Namespace ?? "").ToLowerInvariant() + "." + t.Name) == name) return t;
                }
            }
            return null;
        }

        private static Type ByFullName(IEnumerable<Assembly> assemblies, string fullName)
        {
            foreach (var assembly in assemblies)
            {
                Type t;
                try { t = assembly.GetType(fullName, false); } catch { t = null; }
                if (t != null && typeof(View).IsAssignableFrom(t)) return t;
            }
            return null;
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        private static Assembly _referencesLoadedFor;

        /// <summary>Loads the app's referenced assemblies (views may live in libraries the app has not touched yet).</summary>
        private static void LoadAppReferences()
        {
            var app = Emulator.AppAssembly;
            if (app == null || _referencesLoadedFor == app) return;
            _referencesLoadedFor = app;
            var seen = new HashSet<string>();
            var queue = new Queue<Assembly>();
            queue.Enqueue(app);
            while (queue.Count > 0)
            {
                foreach (var name in queue.Dequeue().GetReferencedAssemblies())
                {
                    if (!seen.Add(name.FullName) || name.Name.StartsWith("System") || name.Name.StartsWith("Microsoft") || name.Name == "netstandard" || name.Name == "mscorlib") continue;
                    try { queue.Enqueue(Assembly.Load(name)); } catch (Exception) { }
                }
            }
        }

        private static List<Assembly> Assemblies()
        {
            LoadAppReferences();
            var list = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToList();
            var app = Emulator.AppAssembly;
            if (app != null) { list.Remove(app); list.Insert(0, app); }
            return list;
        }

        /// <summary>Makes a view with its (Context, IAttributeSet) constructor (or (Context) when it has none).</summary>
        public static View Create(Type type, Context context, IAttributeSet attrs)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            // Non-public constructors are accepted, and a view with only a (Context) constructor
            // is built without its attributes; Android's LayoutInflater uses only the public
            // (Context, AttributeSet) constructor and throws InflateException otherwise.
            var ctor = type.GetConstructor(flags, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
            if (ctor != null) return (View)ctor.Invoke(new object[] { context, attrs });
            ctor = type.GetConstructor(flags, null, new[] { typeof(Context) }, null);
            if (ctor != null) return (View)ctor.Invoke(new object[] { context });
            throw new MissingMethodException(type.FullName + " has no (Context, IAttributeSet) constructor");
        }
    }
}
