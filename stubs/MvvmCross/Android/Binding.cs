// Stand-in for MvvmCross's Android binding: binding contexts that inflate layouts and bind their local:MvxBind attributes, Android target bindings, binding resources.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Emulation;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Binding.ResourceHelpers;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.UI;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public interface IMvxLayoutInflaterHolder
    {
        LayoutInflater LayoutInflater { get; }
    }

    public interface IMvxAndroidBindingContext : IMvxBindingContext
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }
        View BindingInflate(int resourceId, ViewGroup viewGroup);
        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot);
    }

    /// <summary>
    /// A binding context that inflates layouts: every inflated view with a local:MvxBind attribute is
    /// bound to this context's DataContext (and re-bound when the DataContext changes).
    /// </summary>
    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        private readonly Context _context;

        public MvxAndroidBindingContext(Context droidContext, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null)
            : base(source)
        {
            _context = droidContext;
            LayoutInflaterHolder = layoutInflaterHolder;
        }

        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        public View BindingInflate(int resourceId, ViewGroup viewGroup) => BindingInflate(resourceId, viewGroup, viewGroup != null);

        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(global::Android.App.Application.Context).EnsureInitialized();
            var baseInflater = LayoutInflaterHolder?.LayoutInflater ?? LayoutInflater.From(_context ?? global::Android.App.Application.Context);
            var inflater = baseInflater.CloneInContext(baseInflater.Context);
            inflater.ViewInflated = BindView;
            using (MvxAndroidBindingContextHelpers.Push(this))
                return inflater.Inflate(resourceId, viewGroup, attachToRoot);
        }

        /// <summary>Binds one view from its local:MvxBind text.</summary>
        protected virtual void BindView(View view, IAttributeSet attrs)
        {
            var text = (attrs as LayoutAttributeSet)?.App("MvxBind");
            if (string.IsNullOrWhiteSpace(text)) return;
            var binder = Mvx.IoCProvider.Resolve<MvxBinder>();
            IReadOnlyList<MvvmCross.Binding.Bindings.IMvxUpdateableBinding> bindings;
            try
            {
                bindings = binder.Bind(DataContext, view, text);
            }
            catch (Exception e)
            {
                MvxAndroidLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Error, "{0}: bad MvxBind \"{1}\": {2}", (attrs as LayoutAttributeSet)?.PositionDescription, text, e.Message);
                return;
            }
            foreach (var binding in bindings) RegisterBinding(view, binding);
        }
    }

    /// <summary>The binding context that is inflating now (adapters made during inflation use it).</summary>
    public static class MvxAndroidBindingContextHelpers
    {
        [ThreadStatic] private static Stack<IMvxAndroidBindingContext> _current;

        public static IMvxAndroidBindingContext Current() => _current != null && _current.Count > 0 ? _current.Peek() : null;

        public static IDisposable Push(IMvxAndroidBindingContext context)
        {
            if (_current == null) _current = new Stack<IMvxAndroidBindingContext>();
            _current.Push(context);
            return new Popper();
        }

        private sealed class Popper : IDisposable
        {
            private bool _done;
            public void Dispose()
            {
                if (_done) return;
                _done = true;
                _current?.Pop();
            }
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        /// <summary>Inflates a layout with the owner's binding context (binding its local:MvxBind attributes).</summary>
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
            => BindingInflate(owner, resourceId, viewGroup, viewGroup != null);

        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            if (!(owner.BindingContext is IMvxAndroidBindingContext context))
                throw new MvvmCross.Exceptions.MvxException("The binding context of " + owner.GetType().Name + " cannot inflate layouts");
            return context.BindingInflate(resourceId, viewGroup, attachToRoot);
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding.Target
{
    /// <summary>Base of custom Android target bindings (the app's ShapeBackground, CustomText).</summary>
    public abstract class MvxAndroidTargetBinding : MvxTargetBinding
    {
        protected MvxAndroidTargetBinding(object target) : base(target) { }
    }

    public abstract class MvxAndroidTargetBinding<TTarget, TValue> : MvxAndroidTargetBinding where TTarget : class
    {
        protected MvxAndroidTargetBinding(TTarget target) : base(target) { }

        public override Type TargetType => typeof(TValue);

        protected override void SetValueImpl(object target, object value) => SetValueImpl((TTarget)target, value is TValue v ? v : default(TValue));

        protected abstract void SetValueImpl(TTarget target, TValue value);
    }

    /// <summary>Visibility from an MvxVisibility, a ViewStates or a bool (true is Visible, false Gone).</summary>
    public class MvxViewVisibilityTargetBinding : MvxAndroidTargetBinding
    {
        public MvxViewVisibilityTargetBinding(View target) : base(target) { }

        public override Type TargetType => typeof(object);

        protected override void SetValueImpl(object target, object value)
        {
            ((View)target).Visibility = ToViewStates(value);
        }

        internal static ViewStates ToViewStates(object value)
        {
            switch (value)
            {
                case null: return ViewStates.Gone;
                case ViewStates states: return states;
                case MvxVisibility mvx: return mvx == MvxVisibility.Visible ? ViewStates.Visible : mvx == MvxVisibility.Hidden ? ViewStates.Invisible : ViewStates.Gone;
                case bool b: return b ? ViewStates.Visible : ViewStates.Gone;
                case string s: return Enum.TryParse<MvxVisibility>(s, true, out var parsed) ? ToViewStates(parsed) : Enum.TryParse<ViewStates>(s, true, out var vs) ? vs : ViewStates.Visible;
                default:
                    try { return Convert.ToInt32(value) == 0 ? ViewStates.Gone : ViewStates.Visible; }
                    catch (Exception) { return ViewStates.Visible; }
            }
        }
    }

    /// <summary>"Visible": true shows the view, false makes it Gone. "Hidden" is the opposite.</summary>
    public class MvxViewVisibleTargetBinding : MvxAndroidTargetBinding
    {
        private readonly bool _inverted;

        public MvxViewVisibleTargetBinding(View target, bool inverted = false) : base(target) { _inverted = inverted; }

        public override Type TargetType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
        {
            var visible = value is bool b ? b : value != null;
            if (_inverted) visible = !visible;
            ((View)target).Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
        }
    }

    /// <summary>Checked of a check box or switch, two-way through CheckedChange.</summary>
    public class MvxCompoundButtonCheckedTargetBinding : MvxAndroidTargetBinding
    {
        private readonly CompoundButton _button;

        public MvxCompoundButtonCheckedTargetBinding(CompoundButton target) : base(target)
        {
            _button = target;
            _button.CheckedChange += OnCheckedChange;
        }

        public override Type TargetType => typeof(bool);
        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override void SetValueImpl(object target, object value)
        {
            var isChecked = value is bool b && b;
            if (_button.Checked != isChecked) _button.Checked = isChecked;
        }

        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e) => FireValueChanged(e.IsChecked);

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing) _button.CheckedChange -= OnCheckedChange;
            base.Dispose(isDisposing);
        }
    }

    /// <summary>Click (or LongClick) runs the bound command; the view is enabled while the command can execute.</summary>
    public class MvxViewClickTargetBinding : MvxAndroidTargetBinding
    {
        private readonly View _view;
        private readonly bool _long;
        private ICommand _command;

        public MvxViewClickTargetBinding(View target, bool longClick = false) : base(target)
        {
            _view = target;
            _long = longClick;
            if (_long) _view.LongClick += OnLongClick; else _view.Click += OnClick;
        }

        public override Type TargetType => typeof(ICommand);

        protected override void SetValueImpl(object target, object value)
        {
            if (_command != null) _command.CanExecuteChanged -= OnCanExecuteChanged;
            _command = value as ICommand;
            if (_command != null)
            {
                _command.CanExecuteChanged += OnCanExecuteChanged;
                OnCanExecuteChanged(this, EventArgs.Empty);
            }
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            var command = _command;
            if (command == null) return;
            var dispatcher = Mvx.IoCProvider.TryResolve<IMvxMainThreadDispatcher>(out var d) ? d : null;
            Action apply = () => _view.Enabled = command.CanExecute(null);
            if (dispatcher != null && !dispatcher.IsOnMainThread) dispatcher.RequestMainThreadAction(apply);
            else apply();
        }

        private void OnClick(object sender, EventArgs e)
        {
            var command = _command;
            if (command != null && command.CanExecute(null)) command.Execute(null);
        }

        private void OnLongClick(object sender, View.LongClickEventArgs e)
        {
            var command = _command;
            if (command != null && command.CanExecute(null)) command.Execute(null);
            e.Handled = true;
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (_long) _view.LongClick -= OnLongClick; else _view.Click -= OnClick;
                if (_command != null) _command.CanExecuteChanged -= OnCanExecuteChanged;
            }
            base.Dispose(isDisposing);
        }
    }

    /// <summary>TextColor / BackgroundColor from an Android Color, an ARGB int or a "#RRGGBB" text.</summary>
    public class MvxViewColorTargetBinding : MvxAndroidTargetBinding
    {
        private readonly bool _background;

        public MvxViewColorTargetBinding(View target, bool background) : base(target) { _background = background; }

        public override Type TargetType => typeof(Color);

        protected override void SetValueImpl(object target, object value)
        {
            Color color;
            switch (value)
            {
                case Color c: color = c; break;
                case int argb: color = new Color(argb); break;
                case string s when !string.IsNullOrEmpty(s): color = Color.ParseColor(s); break;
                default: return;
            }
            if (_background) ((View)target).SetBackgroundColor(color);
            else if (target is TextView text) text.SetTextColor(color);
        }
    }

    /// <summary>An ImageView's drawable by name ("@drawable/x" or "x") or by resource id.</summary>
    public class MvxImageViewDrawableTargetBinding : MvxAndroidTargetBinding
    {
        public MvxImageViewDrawableTargetBinding(ImageView target) : base(target) { }

        public override Type TargetType => typeof(object);

        protected override void SetValueImpl(object target, object value)
        {
            var image = (ImageView)target;
            switch (value)
            {
                case null:
                    image.SetImageDrawable(null);
                    break;
                case int id:
                    image.SetImageResource(id);
                    break;
                default:
                    var name = value.ToString();
                    if (string.IsNullOrEmpty(name)) { image.SetImageDrawable(null); break; }
                    var resId = image.Resources.GetIdentifier(name.StartsWith("@") ? name : "drawable/" + name, "drawable", image.Context.PackageName);
                    // A name with no drawable resource gives a NamedDrawable in this stub, unlike
                    // MvvmCross's drawable-name binding, which leaves the image unchanged and logs
                    // a warning.
                    if (resId != 0) image.SetImageResource(resId);
                    else image.SetImageDrawable(new global::Android.Graphics.Drawables.NamedDrawable(name.Substring(name.LastIndexOf('/') + 1)));
                    break;
            }
        }
    }

    /// <summary>RefreshCommand of a pull-to-refresh layout: the Refresh gesture runs the command.</summary>
    public class MvxSwipeRefreshCommandTargetBinding : MvxAndroidTargetBinding
    {
        private readonly AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout _layout;
        private ICommand _command;

        public MvxSwipeRefreshCommandTargetBinding(AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout target) : base(target)
        {
            _layout = target;
            _layout.Refresh += OnRefresh;
        }

        public override Type TargetType => typeof(ICommand);

        protected override void SetValueImpl(object target, object value) => _command = value as ICommand;

        private void OnRefresh(object sender, EventArgs e)
        {
            var command = _command;
            if (command != null && command.CanExecute(null)) command.Execute(null);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing) _layout.Refresh -= OnRefresh;
            base.Dispose(isDisposing);
        }
    }

    /// <summary>The Android target bindings MvvmCross registers by default.</summary>
    public static class MvxAndroidTargetBindings
    {
        public static void RegisterDefaults(IMvxTargetBindingFactoryRegistry registry)
        {
            registry.RegisterFactory(new MvxCustomBindingFactory<View>("Visibility", v => new MvxViewVisibilityTargetBinding(v)));
            registry.RegisterFactory(new MvxCustomBindingFactory<View>("Visible", v => new MvxViewVisibleTargetBinding(v)));
            registry.RegisterFactory(new MvxCustomBindingFactory<View>("Hidden", v => new MvxViewVisibleTargetBinding(v, true)));
            registry.RegisterFactory(new MvxCustomBindingFactory<View>("Click", v => new MvxViewClickTargetBinding(v)));
            registry.RegisterFactory(new MvxCustomBindingFactory<View>("LongClick", v => new MvxViewClickTargetBinding(v, true)));
            registry.RegisterFactory(new MvxCustomBindingFactory<View>("BackgroundColor", v => new MvxViewColorTargetBinding(v, true)));
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("TextColor", v => new MvxViewColorTargetBinding(v, false)));
            registry.RegisterFactory(new MvxCustomBindingFactory<CompoundButton>("Checked", v => new MvxCompoundButtonCheckedTargetBinding(v)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageView>("DrawableName", v => new MvxImageViewDrawableTargetBinding(v)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageView>("DrawableId", v => new MvxImageViewDrawableTargetBinding(v)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageView>("ImageUrl", v => new MvxImageViewDrawableTargetBinding(v)));
            registry.RegisterFactory(new MvxCustomBindingFactory<AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout>("RefreshCommand", v => new MvxSwipeRefreshCommandTargetBinding(v)));
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding.ResourceHelpers
{
    public interface IMvxAndroidBindingResource
    {
        int[] BindingStylableGroupId { get; }
        int BindingBindId { get; }
        int[] ListViewStylableGroupId { get; }
        int ListItemTemplateId { get; }
        int DropDownListItemTemplateId { get; }
    }

    /// <summary>
    /// The attribute groups of MvxBind and MvxItemTemplate: the app's Resource.Styleable.MvxBinding /
    /// MvxListView when its attrs.xml declares them, else ids made for the attribute names.
    /// </summary>
    public class MvxAndroidBindingResource : MvxSingleton<IMvxAndroidBindingResource>, IMvxAndroidBindingResource
    {
        public MvxAndroidBindingResource()
        {
            (BindingStylableGroupId, BindingBindId) = Group("MvxBinding", "MvxBind");
            (ListViewStylableGroupId, ListItemTemplateId) = Group("MvxListView", "MvxItemTemplate");
            DropDownListItemTemplateId = Index(ListViewStylableGroupId, "MvxDropDownItemTemplate");
        }

        private static (int[] Group, int Index) Group(string styleable, string attribute)
        {
            var group = ResourceTable.GetStyleable(styleable);
            if (group != null)
            {
                var index = Index(group, attribute);
                if (index >= 0) return (group, index);
            }
            // Where the app declares no such styleable group or attribute, this stub makes an id
            // for the attribute name and uses index 0, unlike MvvmCross, which throws when it
            // cannot find its binding resource ids.
            return (new[] { ResourceTable.GetOrAddId("attr", attribute) }, 0);
        }

        private static int Index(int[] group, string attribute)
        {
            for (var i = 0; i < group.Length; i++)
                if (ResourceTable.GetAttributeName(group[i]) == attribute) return i;
            return -1;
        }

        public int[] BindingStylableGroupId { get; }
        public int BindingBindId { get; }
        public int[] ListViewStylableGroupId { get; }
        public int ListItemTemplateId { get; }
        public int DropDownListItemTemplateId { get; }
    }
}

namespace MvvmCross.Platforms.Android.Binding
{
    /// <summary>Reads MvvmCross attributes of a layout element.</summary>
    public static class MvxAttributeHelpers
    {
        /// <summary>The layout id of local:MvxItemTemplate, or 0.</summary>
        public static int ReadListItemTemplateId(Context context, IAttributeSet attrs) => ReadLayout(attrs, "MvxItemTemplate");

        public static int ReadDropDownListItemTemplateId(Context context, IAttributeSet attrs) => ReadLayout(attrs, "MvxDropDownItemTemplate");

        private static int ReadLayout(IAttributeSet attrs, string name)
        {
            // The Context argument is ignored here: the value is read by attribute name from a
            // LayoutAttributeSet, so any other IAttributeSet gives 0, unlike MvvmCross, which
            // reads these attributes through the context's styled attributes.
            var value = (attrs as LayoutAttributeSet)?.App(name);
            return value == null ? 0 : ResourceTable.ResolveReference(value);
        }
    }

    /// <summary>Layout names of MvvmCross views: "Mvx.MvxListView" and short names of MvvmCross's views.</summary>
    public static class MvxViewTypeResolver
    {
        public static Type ResolveMvxName(string name)
        {
            if (!name.StartsWith("Mvx.", StringComparison.Ordinal)) return null;
            var shortName = name.Substring(4);
            var assembly = typeof(MvxViewTypeResolver).Assembly;
            return assembly.GetType("MvvmCross.Platforms.Android.Binding.Views." + shortName, false)
                   ?? assembly.GetType("MvvmCross.Platforms.Android.Views." + shortName, false);
        }
    }
}
