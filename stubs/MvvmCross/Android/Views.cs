// Stand-in for MvvmCross's Android views: MvxAndroidApplication, MvxSplashScreenActivity, MvxActivity, MvxFragmentActivity, MvxAppCompatActivity, MvxFragment, and the view/view-model lookup.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Emulation;
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>Which activity shows which view model: from the view's typed ViewModel property, else by name (XxxViewModel - XxxView).</summary>
    public static class MvxViewsContainer
    {
        private static readonly object Lock = new object();
        private static readonly Dictionary<Type, Type> ViewByViewModel = new Dictionary<Type, Type>();
        private static readonly Dictionary<Type, Type> ViewModelByView = new Dictionary<Type, Type>();
        private static readonly List<Assembly> ViewModelAssemblies = new List<Assembly>();

        public static void Initialize(IEnumerable<Assembly> viewAssemblies, IEnumerable<Assembly> viewModelAssemblies)
        {
            lock (Lock)
            {
                foreach (var a in viewModelAssemblies ?? Enumerable.Empty<Assembly>())
                    if (!ViewModelAssemblies.Contains(a)) ViewModelAssemblies.Add(a);
            }
            AddViews(viewAssemblies);
        }

        public static void AddViews(IEnumerable<Assembly> viewAssemblies)
        {
            var viewModels = ViewModelAssemblies.SelectMany(Types).Where(t => typeof(IMvxViewModel).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface).ToList();
            foreach (var view in (viewAssemblies ?? Enumerable.Empty<Assembly>()).SelectMany(Types))
            {
                if (!typeof(Activity).IsAssignableFrom(view) || view.IsAbstract || view.IsGenericTypeDefinition) continue;
                var viewModel = TypedViewModel(view) ?? viewModels.FirstOrDefault(vm => NameMatches(view.Name, vm.Name));
                if (viewModel == null) continue;
                lock (Lock)
                {
                    ViewModelByView[view] = viewModel;
                    if (!ViewByViewModel.TryGetValue(viewModel, out var existing) || Prefer(view, existing, viewModel)) ViewByViewModel[viewModel] = view;
                }
            }
        }

        private static bool NameMatches(string viewName, string viewModelName)
        {
            if (!viewModelName.EndsWith("ViewModel")) return false;
            var stem = viewModelName.Substring(0, viewModelName.Length - "ViewModel".Length);
            return viewName == stem + "View" || viewName == stem + "Activity" || viewName == stem;
        }

        /// <summary>A view whose name matches wins over one that only has the type.</summary>
        private static bool Prefer(Type candidate, Type existing, Type viewModel) =>
            NameMatches(candidate.Name, viewModel.Name) && !NameMatches(existing.Name, viewModel.Name);

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        /// <summary>The type of the most derived property named ViewModel, when it is a concrete view model type.</summary>
        public static Type TypedViewModel(Type view)
        {
            for (var t = view; t != null && t != typeof(object); t = t.BaseType)
            {
                var property = t.GetProperty("ViewModel", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property == null) continue;
                var type = property.PropertyType;
                if (typeof(IMvxViewModel).IsAssignableFrom(type) && type != typeof(IMvxViewModel) && !type.IsInterface) return type;
            }
            return null;
        }

        public static Type ViewFor(Type viewModelType)
        {
            lock (Lock)
            {
                for (var t = viewModelType; t != null; t = t.BaseType)
                    if (ViewByViewModel.TryGetValue(t, out var view)) return view;
            }
            return null;
        }

        public static Type ViewModelFor(Type viewType)
        {
            lock (Lock)
            {
                if (ViewModelByView.TryGetValue(viewType, out var vm)) return vm;
            }
            return TypedViewModel(viewType);
        }
    }

    /// <summary>View-model requests handed to activities through their intents.</summary>
    public static class MvxAndroidViewModelRequests
    {
        public const string ExtrasKey = "MvxLaunchData";
        /// <summary>
        /// The intent carries only a random key into this in-process dictionary, and the request
        /// itself stays in memory. MvvmCross instead writes the serialized request into the
        /// MvxLaunchData extra. So a request is found here only while the same process is alive and
        /// Remove has not run. An activity recreated after the process restarts gets null and falls
        /// back to a new view model of its view's type.
        /// </summary>
        private static readonly Dictionary<string, MvxViewModelRequest> Requests = new Dictionary<string, MvxViewModelRequest>();

        public static void Put(Intent intent, MvxViewModelRequest request)
        {
            var key = Guid.NewGuid().ToString("N");
            lock (Requests) Requests[key] = request;
            intent.PutExtra(ExtrasKey, key);
        }

        public static MvxViewModelRequest Get(Intent intent)
        {
            var key = intent?.GetStringExtra(ExtrasKey);
            if (key == null) return null;
            lock (Requests) return Requests.TryGetValue(key, out var request) ? request : null;
        }

        public static void Remove(Intent intent)
        {
            var key = intent?.GetStringExtra(ExtrasKey);
            if (key != null) lock (Requests) Requests.Remove(key);
        }
    }

    public abstract class MvxAndroidApplication : global::Android.App.Application
    {
        protected MvxAndroidApplication() { }
        protected MvxAndroidApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public static MvxAndroidApplication Instance { get; private set; }

        public override void OnCreate()
        {
            Instance = this;
            base.OnCreate();
        }
    }

    /// <summary>The app's Application: it names the setup that MvvmCross runs.</summary>
    public class MvxAndroidApplication<TMvxAndroidSetup, TApplication> : MvxAndroidApplication
        where TMvxAndroidSetup : MvxAndroidSetup<TApplication>, new()
        where TApplication : class, IMvxApplication, new()
    {
        public MvxAndroidApplication() { MvxAndroidSetupSingleton.RegisterSetupType<TMvxAndroidSetup>(); }

        public MvxAndroidApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            MvxAndroidSetupSingleton.RegisterSetupType<TMvxAndroidSetup>();
        }
    }

    /// <summary>
    /// What every MvvmCross activity and fragment does: own a binding context and its view model; for an
    /// activity, also set up MvvmCross, load its view model, bind its layout, and clean up.
    /// </summary>
    internal sealed class MvxViewHelper
    {
        private readonly Activity _activity;

        public MvxViewHelper(Activity activity, IMvxLayoutInflaterHolder holder)
        {
            _activity = activity;
            BindingContext = new MvxAndroidBindingContext(activity, holder);
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext?.DataContext;
            set { if (BindingContext != null) BindingContext.DataContext = value; }
        }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set => DataContext = value;
        }

        /// <summary>The activity's OnCreate: MvvmCross set up before its own OnCreate, its view model loaded after it.</summary>
        public void OnCreate(Action baseOnCreate, Action onViewModelSet, bool setsUpMvvmCross = true)
        {
            if (setsUpMvvmCross) MvxAndroidSetupSingleton.EnsureSingletonAvailable(_activity.ApplicationContext).EnsureInitialized();
            baseOnCreate();
            if (!setsUpMvvmCross || ViewModel != null) return;
            LoadViewModel();
            onViewModelSet();
        }

        /// <summary>The view model from the intent's request, else a new one of the view's view-model type.</summary>
        private void LoadViewModel()
        {
            var request = MvxAndroidViewModelRequests.Get(_activity.Intent);
            if (request == null)
            {
                var type = MvxViewsContainer.ViewModelFor(_activity.GetType());
                if (type == null) return;
                request = new MvxViewModelRequest(type);
            }
            var loader = Mvx.IoCProvider.Resolve<IMvxViewModelLoader>();
            ViewModel = loader.LoadViewModel(request, null);
        }

        public void OnDestroy()
        {
            BindingContext?.ClearAllBindings();
            MvxAndroidViewModelRequests.Remove(_activity.Intent);
        }

        public View BindingInflateContent(int layoutResId) => ((IMvxAndroidBindingContext)BindingContext).BindingInflate(layoutResId, null);
    }

    /// <summary>An activity that owns a view model and a binding context; SetContentView(int) binds the layout.</summary>
    public abstract class MvxActivity : Activity, IMvxBindingContextOwner, IMvxLayoutInflaterHolder
    {
        private readonly MvxViewHelper _mvx;

        protected MvxActivity() { _mvx = new MvxViewHelper(this, this); }
        protected MvxActivity(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        internal virtual bool SetsUpMvvmCross => true;

        public IMvxBindingContext BindingContext { get => _mvx.BindingContext; set => _mvx.BindingContext = value; }

        public object DataContext { get => _mvx.DataContext; set => _mvx.DataContext = value; }

        public IMvxViewModel ViewModel
        {
            get => _mvx.ViewModel;
            set { _mvx.ViewModel = value; OnViewModelSet(); }
        }

        protected virtual void OnViewModelSet() { }

        LayoutInflater IMvxLayoutInflaterHolder.LayoutInflater => LayoutInflater;

        protected override void OnCreate(Bundle savedInstanceState) => _mvx.OnCreate(() => base.OnCreate(savedInstanceState), OnViewModelSet, SetsUpMvvmCross);

        public override void SetContentView(int layoutResID)
        {
            if (!SetsUpMvvmCross) { base.SetContentView(layoutResID); return; }
            SetContentView(_mvx.BindingInflateContent(layoutResID));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _mvx.OnDestroy();
        }
    }

    /// <summary>The launcher: shows its layout, runs the MvvmCross setup, then starts the app (IMvxAppStart).</summary>
    public abstract class MvxSplashScreenActivity : MvxActivity, IMvxSetupMonitor
    {
        private const int NoContent = 0;
        private readonly int _resourceId;
        private bool _started;

        protected MvxSplashScreenActivity(int resourceId = NoContent) { _resourceId = resourceId; }

        internal override bool SetsUpMvvmCross => false;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            if (_resourceId != NoContent) SetContentView(_resourceId);
            // This stub starts setup monitoring in OnCreate, and OnPause cancels it, while nothing
            // re-registers on resume. MvvmCross starts monitoring in OnResume, so it monitors
            // again after every pause. Here, if setup finishes after a pause,
            // InitializationComplete is never called and the app start never runs.
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).InitializeAndMonitor(this);
        }

        protected override void OnPause()
        {
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).CancelMonitor(this);
            base.OnPause();
        }

        public virtual void InitializationComplete()
        {
            if (_started || IsFinishing || IsDestroyed) return;
            _started = true;
            TriggerFirstNavigate();
        }

        protected virtual void TriggerFirstNavigate()
        {
            Mvx.IoCProvider.Resolve<IMvxAppStart>().Start();
        }
    }
}

namespace MvvmCross.Droid.Support.V4
{
    /// <summary>An MvvmCross activity that hosts AndroidX fragments.</summary>
    public abstract class MvxFragmentActivity : AndroidX.Fragment.App.FragmentActivity, IMvxBindingContextOwner, IMvxLayoutInflaterHolder
    {
        private readonly MvxViewHelper _mvx;

        protected MvxFragmentActivity() { _mvx = new MvxViewHelper(this, this); }
        protected MvxFragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        public IMvxBindingContext BindingContext { get => _mvx.BindingContext; set => _mvx.BindingContext = value; }

        public object DataContext { get => _mvx.DataContext; set => _mvx.DataContext = value; }

        public IMvxViewModel ViewModel
        {
            get => _mvx.ViewModel;
            set { _mvx.ViewModel = value; OnViewModelSet(); }
        }

        protected virtual void OnViewModelSet() { }

        LayoutInflater IMvxLayoutInflaterHolder.LayoutInflater => LayoutInflater;

        protected override void OnCreate(Bundle savedInstanceState) => _mvx.OnCreate(() => base.OnCreate(savedInstanceState), OnViewModelSet);

        public override void SetContentView(int layoutResID) => SetContentView(_mvx.BindingInflateContent(layoutResID));

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _mvx.OnDestroy();
        }
    }

    /// <summary>A fragment that owns a view model (its DataContext) and a binding context for BindingInflate.</summary>
    public class MvxFragment : AndroidX.Fragment.App.Fragment, IMvxBindingContextOwner, IMvxLayoutInflaterHolder
    {
        private readonly MvxViewHelper _mvx;

        public MvxFragment() { _mvx = new MvxViewHelper(null, this); }
        protected MvxFragment(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        public IMvxBindingContext BindingContext { get => _mvx.BindingContext; set => _mvx.BindingContext = value; }

        public object DataContext { get => _mvx.DataContext; set => _mvx.DataContext = value; }

        public IMvxViewModel ViewModel
        {
            get => _mvx.ViewModel;
            set { _mvx.ViewModel = value; OnViewModelSet(); }
        }

        public string UniqueImmutableCacheTag => Tag;

        protected virtual void OnViewModelSet() { }

        LayoutInflater IMvxLayoutInflaterHolder.LayoutInflater => Activity?.LayoutInflater ?? LayoutInflater.From(global::Android.App.Application.Context);

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            BindingContext?.ClearAllBindings();
        }
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    /// <summary>An MvvmCross AppCompat activity (support action bar, AndroidX fragments).</summary>
    public abstract class MvxAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity, IMvxBindingContextOwner, IMvxLayoutInflaterHolder
    {
        private readonly MvxViewHelper _mvx;

        protected MvxAppCompatActivity() { _mvx = new MvxViewHelper(this, this); }
        protected MvxAppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        public IMvxBindingContext BindingContext { get => _mvx.BindingContext; set => _mvx.BindingContext = value; }

        public object DataContext { get => _mvx.DataContext; set => _mvx.DataContext = value; }

        public IMvxViewModel ViewModel
        {
            get => _mvx.ViewModel;
            set { _mvx.ViewModel = value; OnViewModelSet(); }
        }

        protected virtual void OnViewModelSet() { }

        LayoutInflater IMvxLayoutInflaterHolder.LayoutInflater => LayoutInflater;

        protected override void OnCreate(Bundle savedInstanceState) => _mvx.OnCreate(() => base.OnCreate(savedInstanceState), OnViewModelSet);

        public override void SetContentView(int layoutResID) => SetContentView(_mvx.BindingInflateContent(layoutResID));

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _mvx.OnDestroy();
        }
    }
}
