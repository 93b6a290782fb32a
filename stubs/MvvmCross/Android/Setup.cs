// Stand-in for MvvmCross.Platforms.Android.Core (MvxAndroidSetup, the setup singleton) and MvvmCross.Platforms.Android (current top activity, main-thread dispatcher).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Emulation;
using Android.OS;
using MvvmCross.Base;
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Platforms.Android.Binding.ResourceHelpers;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Json;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.WebBrowser;
using MvvmCross.Plugin.WebBrowser.Platforms.Android;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android
{
    public interface IMvxAndroidCurrentTopActivity
    {
        /// <summary>The activity on top of the app's task, or null.</summary>
        Activity Activity { get; }
    }

    public class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity => Emulator.TopActivity;
    }

    /// <summary>Runs actions on Android's main looper (at once when already on the main thread).</summary>
    public class MvxAndroidMainThreadDispatcher : IMvxMainThreadDispatcher
    {
        public bool IsOnMainThread => Looper.MainLooper.IsCurrentThread;

        public bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            if (IsOnMainThread) Run(action, maskExceptions);
            else new Handler(Looper.MainLooper).Post(() => Run(action, maskExceptions));
            return true;
        }

        private static void Run(Action action, bool maskExceptions)
        {
            if (!maskExceptions) { action(); return; }
            try { action(); }
            catch (Exception e) { MvxAndroidLog.Instance.Log(MvxLogLevel.Error, "Exception masked on the main thread: {0}", e); }
        }
    }

    /// <summary>MvvmCross's log, written to Android's log (Emulator.Logcat; echoed to standard error with ANDROID_STANDIN_LOG=1).</summary>
    public class MvxAndroidLog : IMvxLog
    {
        public static readonly MvxAndroidLog Instance = new MvxAndroidLog();

        public void Log(MvxLogLevel level, string format, params object[] args)
        {
            string message;
            try { message = args == null || args.Length == 0 ? format : string.Format(format, args); }
            catch (FormatException) { message = format; }
            Emulator.Log("MvvmCross", level.ToString().Substring(0, 1) + " " + message);
        }
    }
}

namespace MvvmCross.Platforms.Android.Core
{
    public interface IMvxSetupMonitor
    {
        void InitializationComplete();
    }

    /// <summary>
    /// Sets MvvmCross up for the app: core services, the view presenter, the app (its Initialize), the
    /// binding (target bindings, value converters found by name, view namespaces), in MvvmCross's order.
    /// </summary>
    public abstract class MvxAndroidSetup
    {
        protected MvxAndroidSetup() { }

        public Context ApplicationContext { get; private set; }

        public bool IsInitialized { get; private set; }

        public virtual void PlatformInitialize(Context applicationContext)
        {
            ApplicationContext = applicationContext;
        }

        /// <summary>Runs the whole setup once.</summary>
        public virtual void Initialize()
        {
            if (IsInitialized) return;
            if (ApplicationContext == null) ApplicationContext = global::Android.App.Application.Context;
            var ioc = Mvx.IoCProvider;
            ioc.RegisterSingleton<IMvxMainThreadDispatcher>(new MvxAndroidMainThreadDispatcher());
            ioc.RegisterSingleton<IMvxLog>(MvxAndroidLog.Instance);

            InitializeFirstChance();

            ioc.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());
            var json = new MvxJsonConverter();
            ioc.RegisterSingleton<IMvxJsonConverter>(json);
            ioc.RegisterSingleton<IMvxTextSerializer>(json);
            ioc.RegisterSingleton<IMvxFileStore>(new MvxFileStore(ApplicationContext.FilesDir.AbsolutePath));
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            ioc.RegisterSingleton<IMvxWebBrowserTask>(new MvxWebBrowserTask());
            ioc.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            ioc.RegisterSingleton<IMvxNavigationService>(() => ioc.IoCConstruct<MvxNavigationService>());

            MvxViewsContainer.Initialize(GetViewAssemblies(), GetViewModelAssemblies());
            var presenter = CreateViewPresenter();
            ioc.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
            ioc.RegisterSingleton<IMvxViewPresenter>(presenter);

            var app = CreateApp();
            ioc.RegisterSingleton<IMvxApplication>(app);
            app.Initialize();

            InitializeBinding();

            InitializeLastChance();
            IsInitialized = true;
        }

        protected virtual void InitializeFirstChance() { }

        protected virtual void InitializeLastChance() { }

        protected virtual IMvxAndroidViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter(GetViewAssemblies());

        protected abstract IMvxApplication CreateApp();

        /// <summary>Assemblies with the app's view models (default: the app class's).</summary>
        public virtual IEnumerable<Assembly> GetViewModelAssemblies() => new[] { GetType().Assembly };

        /// <summary>Assemblies with the app's views (default: the setup's).</summary>
        public virtual IEnumerable<Assembly> GetViewAssemblies() => new[] { GetType().Assembly };

        /// <summary>Namespaces whose views layouts may name by class name alone; the list may be added to.</summary>
        protected virtual IEnumerable<string> ViewNamespaces => new List<string>
        {
            "Android.Views",
            "Android.Widget",
            "Android.Webkit",
            "MvvmCross.Platforms.Android.Views",
            "MvvmCross.Platforms.Android.Binding.Views",
        };

        /// <summary>Registers the target bindings (the Android defaults come first).</summary>
        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            MvxAndroidTargetBindings.RegisterDefaults(registry);
        }

        /// <summary>Registers value converters: every IMvxValueConverter of the view-model and view assemblies, named by class name less "ValueConverter".</summary>
        protected virtual void FillValueConverters(MvxValueConverterRegistry registry)
        {
            registry.AddOrOverwrite("Visibility", new MvvmCross.Plugin.Visibility.MvxVisibilityValueConverter());
            registry.AddOrOverwrite("InvertedVisibility", new MvvmCross.Plugin.Visibility.MvxInvertedVisibilityValueConverter());
            registry.AddOrOverwrite("NativeColor", new MvvmCross.Plugin.Color.MvxNativeColorValueConverter());
            foreach (var assembly in GetViewModelAssemblies().Concat(GetViewAssemblies()).Distinct())
                registry.Fill(assembly);
        }

        private void InitializeBinding()
        {
            var ioc = Mvx.IoCProvider;
            ioc.RegisterSingleton<IMvxAndroidBindingResource>(new MvxAndroidBindingResource());
            var registry = new MvxTargetBindingFactoryRegistry();
            FillTargetFactories(registry);
            ioc.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(registry);
            var converters = new MvxValueConverterRegistry();
            FillValueConverters(converters);
            ioc.RegisterSingleton<IMvxValueConverterLookup>(converters);
            ioc.RegisterSingleton(converters);
            ioc.RegisterSingleton(new MvxBinder(registry, converters) { EventCommandParameter = (sender, args) => null });
            foreach (var ns in ViewNamespaces) ViewTypeRegistry.AddNamespace(ns);
            ViewTypeRegistry.AddResolver(MvxViewTypeResolver.ResolveMvxName);
        }
    }

    public abstract class MvxAndroidSetup<TApplication> : MvxAndroidSetup where TApplication : class, IMvxApplication, new()
    {
        protected override IMvxApplication CreateApp() => Mvx.IoCProvider.IoCConstruct<TApplication>();

        public override IEnumerable<Assembly> GetViewModelAssemblies() => new[] { typeof(TApplication).Assembly };
    }

    /// <summary>The one setup of the process: made from the type the application registers, run once.</summary>
    public class MvxAndroidSetupSingleton
    {
        private static readonly object Lock = new object();
        private static MvxAndroidSetupSingleton _instance;
        private static Type _setupType;
        private readonly List<IMvxSetupMonitor> _monitors = new List<IMvxSetupMonitor>();
        private bool _initializing;

        private MvxAndroidSetupSingleton(Context applicationContext)
        {
            var type = _setupType ?? FindSetupType() ?? throw new MvvmCross.Exceptions.MvxException("No MvxAndroidSetup class found; register one with MvxAndroidApplication<TSetup, TApp>");
            Setup = (MvxAndroidSetup)Activator.CreateInstance(type, true);
            Setup.PlatformInitialize(applicationContext);
        }

        public MvxAndroidSetup Setup { get; }

        public bool IsInitialized => Setup.IsInitialized;

        public static void RegisterSetupType<TSetup>() where TSetup : MvxAndroidSetup, new() => RegisterSetupType(typeof(TSetup));

        public static void RegisterSetupType(Type setupType)
        {
            lock (Lock) _setupType = setupType;
        }

        private static Type FindSetupType()
        {
            var assemblies = new List<Assembly>();
            if (Emulator.AppAssembly != null) assemblies.Add(Emulator.AppAssembly);
            assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic));
            foreach (var assembly in assemblies.Distinct())
            {
                Type[] types;
                try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var found = types.FirstOrDefault(t => typeof(MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract);
                if (found != null) return found;
            }
            return null;
        }

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
        {
            lock (Lock) return _instance ?? (_instance = new MvxAndroidSetupSingleton(applicationContext));
        }

        /// <summary>Runs the setup now (on this thread) unless it already ran.</summary>
        public void EnsureInitialized()
        {
            if (Setup.IsInitialized || _initializing) return;
            _initializing = true;
            try { Setup.Initialize(); }
            finally { _initializing = false; }
            NotifyMonitors();
        }

        /// <summary>Runs the setup on the next turn of the main looper, then tells the monitor (the splash screen).</summary>
        public void InitializeAndMonitor(IMvxSetupMonitor monitor)
        {
            lock (_monitors) _monitors.Add(monitor);
            // MvvmCross runs the secondary half of setup on a thread-pool task, but here the whole
            // setup runs inside this posted main-looper turn, so the main thread handles nothing
            // else until setup ends.
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (Setup.IsInitialized) NotifyMonitors();
                else EnsureInitialized();
            });
        }

        public void CancelMonitor(IMvxSetupMonitor monitor)
        {
            lock (_monitors) _monitors.Remove(monitor);
        }

        private void NotifyMonitors()
        {
            List<IMvxSetupMonitor> monitors;
            lock (_monitors)
            {
                monitors = _monitors.ToList();
                _monitors.Clear();
            }
            foreach (var monitor in monitors) monitor.InitializationComplete();
        }
    }
}
