// Stand-in for Android.App.Application, Activity and Service of Xamarin.Android: activities driven through their life cycle by the stand-in activity stack.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Emulation;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool NoHistory { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public bool Exported { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public bool ExcludeFromRecents { get; set; }
        public Type ParentActivity { get; set; }
        public Android.Views.SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AllowBackup { get; set; }
        public bool Debuggable { get; set; }
        public bool LargeHeap { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; } = true;
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public int Priority { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    /// <summary>The app process's Application; <see cref="Context"/> is the running instance.</summary>
    public class Application : ContextWrapper
    {
        public Application() { }
        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The application context of the running app.</summary>
        public static Context Context { get; internal set; }

        public override Context ApplicationContext => this;

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public virtual void OnLowMemory() { }
        public virtual void OnTrimMemory(TrimMemory level) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
    }

    public enum TrimMemory
    {
        Complete = 80,
        Moderate = 60,
        Background = 40,
        UiHidden = 20,
    }

    internal enum ActivityState
    {
        Initialized = 0,
        Created = 1,
        Started = 2,
        Resumed = 3,
        Paused = 4,
        Stopped = 5,
        Destroyed = 6,
    }

    /// <summary>Something that hosts fragments for an activity (the platform or the AndroidX fragment manager).</summary>
    internal interface IFragmentHost
    {
        void DispatchState(ActivityState state);
        void ExecutePendingTransactions();
        bool CreateOptionsMenu(IMenu menu, MenuInflater inflater);
        void PrepareOptionsMenu(IMenu menu);
        bool OptionsItemSelected(IMenuItem item);
        bool PopBackStackImmediate();
    }

    /// <summary>
    /// An activity. The stand-in activity stack (<see cref="Emulator"/>) creates it for an intent and
    /// drives it through OnCreate, OnStart, OnResume, OnPause, OnStop and OnDestroy.
    /// </summary>
    public class Activity : ContextThemeWrapper, LayoutInflater.IFactory2
    {
        private LayoutInflater _layoutInflater;
        private MenuInflater _menuInflater;
        private ActionBar _actionBar;
        private FragmentManager _fragmentManager;
        private bool _menuInvalidationPosted;

        public Activity()
        {
            Window = new Window(this, true);
            var attribute = GetType().GetCustomAttribute<ActivityAttribute>(false);
            Attribute = attribute;
            var label = attribute?.Label != null ? ResourceTable.ResolveText(attribute.Label) : Emulator.AppLabel;
            Window.TitleView.Text = label;
        }

        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        internal ActivityAttribute Attribute { get; }
        internal ActivityState State { get; set; }
        internal readonly List<IFragmentHost> FragmentHosts = new List<IFragmentHost>();
        internal MenuImpl OptionsMenu { get; set; }
        internal Activity ResultTo { get; set; }
        internal object ResultWho { get; set; }
        internal int RequestCode { get; set; } = -1;
        internal Result ResultCode { get; private set; } = Result.Canceled;
        internal Intent ResultData { get; private set; }
        internal readonly List<Dialog> Dialogs = new List<Dialog>();

        public Intent Intent { get; set; }

        public Application Application => Application.Context as Application;

        public override Context ApplicationContext => Application.Context ?? this;

        public Window Window { get; }

        public IWindowManager WindowManager => WindowManagerImpl.Instance;

        public LayoutInflater LayoutInflater => _layoutInflater ?? (_layoutInflater = LayoutInflater.From(this));

        public virtual MenuInflater MenuInflater => _menuInflater ?? (_menuInflater = new MenuInflater(this));

        /// <summary>The platform fragment manager (android.app.FragmentManager).</summary>
        public FragmentManager FragmentManager => _fragmentManager ?? (_fragmentManager = new FragmentManager(this));

        public ActionBar ActionBar => _actionBar ?? (_actionBar = new ActionBar(this));

        public string Title
        {
            get => Window.TitleView.Text;
            set => Window.TitleView.Text = value;
        }

        public void SetTitle(int titleId) => Title = GetString(titleId);

        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        public bool IsFinishing { get; internal set; }

        public bool IsDestroyed => State == ActivityState.Destroyed;

        /// <summary>
        /// Always false in this stub, even while Recreate rebuilds the activity; on Android it is
        /// true while the activity is being destroyed so it can be recreated with a new
        /// configuration.
        /// </summary>
        public bool IsChangingConfigurations => false;

        public bool HasWindowFocus => State == ActivityState.Resumed;

        /// <summary>
        /// Always null here; on Android this returns the parent activity when the activity is
        /// embedded as a child of another activity.
        /// </summary>
        public Activity Parent => null;

        public Activity CallingActivity => ResultTo;

        // ------------------------------------------------------------- life cycle

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        protected virtual void OnUserLeaveHint() { }

        public virtual void OnBackPressed()
        {
            foreach (var host in FragmentHosts.ToList())
                if (host.PopBackStackImmediate()) return;
            Finish();
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnOptionsMenuClosed(IMenu menu) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;
        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual void OnAttachedToWindow() { }
        public virtual void OnContentChanged() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
        public virtual void OnLowMemory() { }

        public virtual View OnCreateView(string name, Context context, IAttributeSet attrs) => null;
        public virtual View OnCreateView(View parent, string name, Context context, IAttributeSet attrs) => OnCreateView(name, context, attrs);

        // ------------------------------------------------------------- content

        public virtual void SetContentView(int layoutResID)
        {
            Window.ContentParent.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.ContentParent, true);
            OnContentChanged();
        }

        public virtual void SetContentView(View view)
        {
            Window.SetContent(view);
            OnContentChanged();
        }

        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            Window.SetContent(view);
            if (view != null) view.LayoutParameters = @params;
            OnContentChanged();
        }

        public View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        // ------------------------------------------------------------- actions

        public virtual void Finish() => ActivityManager.Finish(this);

        public void FinishAffinity() => ActivityManager.FinishAffinity(this);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void StartActivityForResult(Intent intent, int requestCode) => ActivityManager.StartActivity(intent, this, requestCode, null);

        public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);

        /// <summary>Runs at once on the main thread, else posts to the main looper.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) action();
            else new Handler(Looper.MainLooper).Post(action);
        }

        public void RunOnUiThread(Java.Lang.IRunnable action) => RunOnUiThread(action.Run);

        /// <summary>Sends the app to the background (the device's home screen).</summary>
        public bool MoveTaskToBack(bool nonRoot)
        {
            // The nonRoot argument is ignored, and the result is always true; on Android, a false
            // nonRoot only moves the task when this activity is the task's root, and the call
            // returns false when the task was not moved.
            ActivityManager.MoveTaskToBack();
            return true;
        }

        public void InvalidateOptionsMenu()
        {
            if (_menuInvalidationPosted) return;
            _menuInvalidationPosted = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                _menuInvalidationPosted = false;
                if (State == ActivityState.Resumed || State == ActivityState.Paused || State == ActivityState.Started) ActivityManager.BuildOptionsMenu(this);
            });
        }

        /// <summary>
        /// The body is empty, so no menu opens; on Android this opens the activity's options menu.
        /// </summary>
        public void OpenOptionsMenu() { }

        public void Recreate()
        {
            ActivityManager.Recreate(this);
        }

        // ------------------------------------------------------------- driven by the stack

        internal void PerformCreate(Bundle savedInstanceState)
        {
            State = ActivityState.Created;
            OnCreate(savedInstanceState);
            foreach (var host in FragmentHosts.ToList()) host.DispatchState(ActivityState.Created);
            if (savedInstanceState != null) OnRestoreInstanceState(savedInstanceState);
            OnPostCreate(savedInstanceState);
        }

        internal void PerformStart()
        {
            Window.IsShowing = true;
            foreach (var host in FragmentHosts.ToList()) host.ExecutePendingTransactions();
            State = ActivityState.Started;
            OnStart();
            foreach (var host in FragmentHosts.ToList()) host.DispatchState(ActivityState.Started);
        }

        internal void PerformRestart() => OnRestart();

        internal void PerformResume()
        {
            State = ActivityState.Resumed;
            OnResume();
            foreach (var host in FragmentHosts.ToList()) host.DispatchState(ActivityState.Resumed);
            OnPostResume();
        }

        internal void PerformPause()
        {
            foreach (var host in FragmentHosts.ToList()) host.DispatchState(ActivityState.Paused);
            State = ActivityState.Paused;
            OnPause();
        }

        internal void PerformStop()
        {
            foreach (var host in FragmentHosts.ToList()) host.DispatchState(ActivityState.Stopped);
            State = ActivityState.Stopped;
            Window.IsShowing = false;
            OnStop();
        }

        internal void PerformDestroy()
        {
            foreach (var host in FragmentHosts.ToList()) host.DispatchState(ActivityState.Destroyed);
            State = ActivityState.Destroyed;
            Window.IsShowing = false;
            foreach (var dialog in Dialogs.ToList()) dialog.DismissSilently();
            OnDestroy();
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        internal void PerformSaveInstanceState(Bundle outState) => OnSaveInstanceState(outState);

        internal bool CreateMenu(MenuImpl menu)
        {
            var show = OnCreateOptionsMenu(menu);
            foreach (var host in FragmentHosts.ToList()) show |= host.CreateOptionsMenu(menu, MenuInflater);
            OnPrepareOptionsMenu(menu);
            foreach (var host in FragmentHosts.ToList()) host.PrepareOptionsMenu(menu);
            return show;
        }

        internal bool PerformOptionsItemSelected(IMenuItem item)
        {
            if (OnOptionsItemSelected(item)) return true;
            foreach (var host in FragmentHosts.ToList())
                if (host.OptionsItemSelected(item)) return true;
            return false;
        }

        internal bool PerformKeyUp(Keycode code)
        {
            var down = OnKeyDown(code, new KeyEvent(KeyEventActions.Down, code));
            var up = OnKeyUp(code, new KeyEvent(KeyEventActions.Up, code));
            return down || up;
        }
    }

    /// <summary>A background service; the device starts the app's Firebase services itself.</summary>
    public class Service : ContextWrapper
    {
        public Service() { }
        protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Application Application => Application.Context as Application;

        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        /// <summary>
        /// The body is empty, so the service keeps running; on Android this stops the service.
        /// </summary>
        public void StopSelf() { }
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }
}

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
        /// <summary>
        /// The themeResId is dropped, unlike Android, where the wrapper takes on that theme.
        /// </summary>
        public ContextThemeWrapper(Context @base, int themeResId) : base(@base) { }
        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// The body is empty, so no theme is applied; on Android this sets the theme that the
        /// context uses for styled attributes.
        /// </summary>
        public virtual void SetTheme(int resid) { }
    }
}
