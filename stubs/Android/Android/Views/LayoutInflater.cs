// Stand-in for Android.Views.LayoutInflater of Xamarin.Android: builds view trees from the app's layout XML at run time.
using System;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Emulation;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Inflates Resources/layout/&lt;name&gt;.xml. Each element becomes a view made by, in turn, the
    /// inflater's factories, the activity's OnCreateView, or by class name through
    /// <see cref="ViewTypeRegistry"/> (Android widget names, full .NET or Java names, and short names in
    /// the namespaces the app registers) with its (Context, IAttributeSet) constructor.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        public interface IFactory
        {
            View OnCreateView(string name, Context context, IAttributeSet attrs);
        }

        public interface IFactory2 : IFactory
        {
            View OnCreateView(View parent, string name, Context context, IAttributeSet attrs);
        }

        /// <summary>A hook (used by the fragment manager) to make &lt;fragment&gt; elements.</summary>
        internal static Func<Context, LayoutAttributeSet, ViewGroup, View> FragmentElementHandler;

        protected LayoutInflater(Context context) { Context = context; }

        protected LayoutInflater(LayoutInflater original, Context newContext)
        {
            Context = newContext;
            Factory = original.Factory;
            Factory2 = original.Factory2;
            ViewInflated = original.ViewInflated;
        }

        /// <summary>
        /// Each call makes a new inflater with no factories, unlike Android, which gets the
        /// context's inflater service, so a factory set on one inflater is not seen through another
        /// From call.
        /// </summary>
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public Context Context { get; }

        /// <summary>
        /// A second set simply replaces the factory, whereas Android throws IllegalStateException
        /// once a factory has been set.
        /// </summary>
        public IFactory Factory { get; set; }

        public IFactory2 Factory2 { get; set; }

        /// <summary>Called for every view made from XML, with its attributes (MvvmCross binds views here).</summary>
        public Action<View, IAttributeSet> ViewInflated { get; set; }

        public virtual LayoutInflater CloneInContext(Context newContext) => new LayoutInflater(this, newContext);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var doc = ResourceTable.LoadXml(resource, "layout");
            var layoutName = ResourceTable.GetName(resource);
            return InflateElement(doc.Root, layoutName, root, attachToRoot);
        }

        private View InflateElement(XElement element, string layoutName, ViewGroup root, bool attachToRoot)
        {
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new Android.Views.InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(element, layoutName, root);
                return root;
            }
            var attrs = new LayoutAttributeSet(element, layoutName);
            var view = CreateViewFromTag(root, element, attrs);
            ViewGroup.LayoutParams layoutParams = null;
            if (root != null)
            {
                layoutParams = root.GenerateLayoutParams(attrs);
                if (!attachToRoot) view.LayoutParameters = layoutParams;
            }
            else
            {
                // Android sets no layout parameters on the root view when root is null, while here
                // they are built from its XML attributes.
                view.LayoutParameters = new ViewGroup.LayoutParams(Context, attrs);
            }
            if (view is ViewGroup group) InflateChildren(element, layoutName, group);
            view.DispatchFinishInflate();
            if (root != null && attachToRoot)
            {
                root.AddView(view, layoutParams);
                return root;
            }
            return view;
        }

        private void InflateChildren(XElement element, string layoutName, ViewGroup parent)
        {
            foreach (var child in element.Elements())
            {
                var name = child.Name.LocalName;
                // These elements are skipped, whereas Android requests focus for the parent on
                // requestFocus and sets the parent's tag from a tag element.
                if (name == "requestFocus" || name == "tag") continue;
                if (name == "include")
                {
                    Include(child, layoutName, parent);
                    continue;
                }
                var attrs = new LayoutAttributeSet(child, layoutName);
                var view = CreateViewFromTag(parent, child, attrs);
                var layoutParams = parent.GenerateLayoutParams(attrs);
                if (view is ViewGroup group && name != "fragment") InflateChildren(child, layoutName, group);
                view.DispatchFinishInflate();
                if (view.ParentGroup == null) parent.AddView(view, layoutParams);
            }
        }

        private void Include(XElement include, string layoutName, ViewGroup parent)
        {
            var layout = (string)include.Attribute("layout");
            var id = ResourceTable.ResolveReference(layout);
            if (id == 0) throw new Android.Views.InflateException(layoutName + ": <include> of unknown layout " + layout);
            var doc = ResourceTable.LoadXml(id, "layout");
            var includedName = ResourceTable.GetName(id);
            if (doc.Root.Name.LocalName == "merge")
            {
                InflateChildren(doc.Root, includedName, parent);
                return;
            }
            var attrs = new LayoutAttributeSet(doc.Root, includedName);
            var view = CreateViewFromTag(parent, doc.Root, attrs);
            var includeAttrs = new LayoutAttributeSet(include, layoutName);
            ViewGroup.LayoutParams layoutParams;
            try
            {
                layoutParams = includeAttrs.Android("layout_width") != null ? parent.GenerateLayoutParams(includeAttrs) : parent.GenerateLayoutParams(attrs);
            }
            catch
            {
                layoutParams = parent.GenerateLayoutParams(attrs);
            }
            if (view is ViewGroup group) InflateChildren(doc.Root, includedName, group);
            view.DispatchFinishInflate();
            var overrideId = includeAttrs.Android("id");
            if (overrideId != null) view.Id = ResourceTable.ResolveReference(overrideId.StartsWith("@id/") ? "@+" + overrideId.Substring(1) : overrideId);
            switch (includeAttrs.Android("visibility"))
            {
                case "visible": view.Visibility = ViewStates.Visible; break;
                case "invisible": view.Visibility = ViewStates.Invisible; break;
                case "gone": view.Visibility = ViewStates.Gone; break;
            }
            parent.AddView(view, layoutParams);
        }

        private View CreateViewFromTag(ViewGroup parent, XElement element, LayoutAttributeSet attrs)
        {
            var name = element.Name.LocalName;
            if (name == "view") name = (string)element.Attribute("class") ?? name;
            if (name == "fragment")
            {
                if (FragmentElementHandler == null) throw new Android.Views.InflateException(attrs.PositionDescription + ": <fragment> needs a fragment activity");
                var fragmentView = FragmentElementHandler(Context, attrs, parent);
                ViewInflated?.Invoke(fragmentView, attrs);
                return fragmentView;
            }

            View view = null;
            try
            {
                if (Factory2 != null) view = Factory2.OnCreateView(parent, name, Context, attrs);
                if (view == null && Factory != null) view = Factory.OnCreateView(name, Context, attrs);
                if (view == null && Context is Activity activity) view = activity.OnCreateView(parent, name, Context, attrs) ?? activity.OnCreateView(name, Context, attrs);
                if (view == null) view = CreateView(name, null, attrs);
            }
            catch (Android.Views.InflateException)
            {
                throw;
            }
            catch (Exception e)
            {
                var inner = e is System.Reflection.TargetInvocationException tie && tie.InnerException != null ? tie.InnerException : e;
                throw new Android.Views.InflateException(attrs.PositionDescription + ": Error inflating class " + name + ": " + inner.Message, inner);
            }
            ViewInflated?.Invoke(view, attrs);
            return view;
        }

        /// <summary>Makes a view by class name with its (Context, IAttributeSet) constructor.</summary>
        public View CreateView(string name, string prefix, IAttributeSet attrs)
        {
            var fullName = prefix == null ? name : prefix + name;
            var type = ViewTypeRegistry.Resolve(fullName);
            if (type == null) throw new Android.Views.InflateException((attrs?.PositionDescription ?? fullName) + ": Error inflating class " + fullName + " (class not found)");
            return ViewTypeRegistry.Create(type, Context, attrs);
        }
    }

    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message) { }
        public InflateException(string message, Exception inner) : base(message) { InnerCause = inner; }
        public Exception InnerCause { get; }
        public override string StackTrace => InnerCause != null ? InnerCause.StackTrace + Environment.NewLine + base.StackTrace : base.StackTrace;
    }
}
