// Stand-in for the Android device/OS around the app: boot, the main looper, settings (data folder, tablet, locale, network) and what the screen shows (activities, dialogs, toasts, notifications, other apps).
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Emulation
{
    public sealed class ToastRecord
    {
        internal ToastRecord(Toast toast)
        {
            Toast = toast;
            Text = toast.Text;
            Duration = toast.Duration;
            Time = DateTime.Now;
        }

        public Toast Toast { get; }
        public string Text { get; }
        public ToastLength Duration { get; }
        public DateTime Time { get; }
        public override string ToString() => Text;
    }

    public sealed class PostedNotification
    {
        internal PostedNotification(string tag, int id, Notification notification)
        {
            Tag = tag;
            Id = id;
            Notification = notification;
            Time = DateTime.Now;
        }

        public string Tag { get; }
        public int Id { get; }
        public Notification Notification { get; }
        public DateTime Time { get; }
        public string Title => Notification.ContentTitle ?? Notification.TickerText;
        public string Text => Notification.ContentText;
        public override string ToString() => Title + ": " + Text + (Notification.Number > 1 ? " (" + Notification.Number + ")" : "");
    }

    /// <summary>Runs posted work on the main looper, so that awaits on the main thread resume there.</summary>
    public sealed class LooperSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => Looper.MainLooper.Enqueue(() => d(state), TimeSpan.Zero);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Looper.MainLooper.IsCurrentThread) { d(state); return; }
            using (var done = new ManualResetEventSlim(false))
            {
                Exception error = null;
                Looper.MainLooper.Enqueue(() =>
                {
                    try { d(state); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }, TimeSpan.Zero);
                done.Wait();
                if (error != null) throw new TargetInvocationException(error);
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    /// <summary>
    /// The stand-in device. The program that plays the device (stubs/Device, tests) sets it up, boots
    /// the app (<see cref="Boot(Assembly)"/>), runs the main looper (<see cref="RunPending"/>,
    /// <see cref="RunUntilIdle"/>) on the thread that booted, reads the screen (<see cref="TopActivity"/>,
    /// <see cref="TopDialog"/>, <see cref="Toasts"/>, <see cref="Notifications"/>, <see cref="OpenIntent"/>)
    /// and acts (views' PerformClick, Text, PerformItemClick..., <see cref="PressBack"/>,
    /// <see cref="SelectMenuItem(string)"/>, <see cref="TapNotification"/>, <see cref="DeliverPush"/>).
    /// </summary>
    public static class Emulator
    {
        private static readonly Stopwatch Watch = Stopwatch.StartNew();
        private static TimeSpan _clockOffset;
        private static readonly List<string> LogLines = new List<string>();
        private static readonly List<Exception> CrashList = new List<Exception>();
        private static readonly List<Dialog> DialogList = new List<Dialog>();
        private static readonly List<ToastRecord> ToastList = new List<ToastRecord>();
        private static readonly List<PostedNotification> NotificationList = new List<PostedNotification>();
        private static readonly List<string> Topics = new List<string>();
        private static string _dataDirectory;
        private static string _appDirectory;
        private static string _pushToken;

        // ------------------------------------------------------------- settings

        /// <summary>The app's private data folder (shared_prefs, files, external storage). Default: $ANDROID_STANDIN_DATA or a temp folder.</summary>
        public static string DataDirectory
        {
            get
            {
                if (_dataDirectory == null)
                {
                    var fromEnv = System.Environment.GetEnvironmentVariable("ANDROID_STANDIN_DATA");
                    _dataDirectory = Path.GetFullPath(string.IsNullOrEmpty(fromEnv) ? Path.Combine(Path.GetTempPath(), "android-standin-data") : fromEnv);
                }
                Directory.CreateDirectory(_dataDirectory);
                return _dataDirectory;
            }
            set
            {
                _dataDirectory = value == null ? null : Path.GetFullPath(value);
                _pushToken = null;
            }
        }

        /// <summary>A large (tablet) screen. Default: $ANDROID_STANDIN_TABLET is 1 or true.</summary>
        public static bool IsTablet { get; set; } = IsTrue(System.Environment.GetEnvironmentVariable("ANDROID_STANDIN_TABLET"));

        /// <summary>The device's locale, e.g. "en-US" or "pt-BR". Default: $ANDROID_STANDIN_LOCALE or en-US.</summary>
        public static string Locale { get; set; } = System.Environment.GetEnvironmentVariable("ANDROID_STANDIN_LOCALE") ?? "en-US";

        /// <summary>The Android API level the device reports. Default: 29.</summary>
        public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Q;

        /// <summary>Whether the action bar's title view carries the platform id "action_bar_title"; a Toolbar-based action bar leaves it without. Default: true.</summary>
        public static bool ActionBarTitleId { get; set; } = true;

        /// <summary>Whether the device has a network connection (ConnectivityManager).</summary>
        public static bool NetworkConnected { get; set; } = true;

        /// <summary>The folder with the app's Resources/ (and Assets/); default: the app assembly's folder.</summary>
        public static string AppDirectory
        {
            get => _appDirectory ?? (AppAssembly != null ? Path.GetDirectoryName(AppAssembly.Location) : AppContext.BaseDirectory);
            set => _appDirectory = value;
        }

        public static Assembly AppAssembly { get; private set; }
        public static Android.App.Application Application { get; private set; }
        public static string PackageName { get; private set; } = "app.standin";
        public static string VersionName { get; private set; } = "1.0";
        public static int VersionCode { get; private set; } = 1;
        public static string AppLabel { get; private set; } = "App";

        private static bool IsTrue(string value) => value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);

        // ------------------------------------------------------------- clock and main thread

        /// <summary>The device's clock for delayed posts (real time plus <see cref="AdvanceClock"/>).</summary>
        public static TimeSpan Clock => Watch.Elapsed + _clockOffset;

        /// <summary>Moves the clock forward, so that posts delayed by up to that much become due (e.g. HUD timeouts).</summary>
        public static void AdvanceClock(TimeSpan by) => _clockOffset += by;

        public static bool IsMainThread => Looper.MainLooper.IsCurrentThread;

        /// <summary>Posts work to the main looper.</summary>
        public static void Post(Action action) => Looper.MainLooper.Enqueue(action, TimeSpan.Zero);

        /// <summary>Runs the main looper's due work (and work that work posts) on the calling main thread; returns how many items ran.</summary>
        public static int RunPending()
        {
            CheckMainThread();
            var count = 0;
            while (count < 100000)
            {
                var action = Looper.MainLooper.TakeDue();
                if (action == null) break;
                count++;
                try { action(); }
                catch (Exception e) { ReportCrash(e); }
            }
            return count;
        }

        /// <summary>True when the main looper holds work that is due now.</summary>
        public static bool HasDueWork => Looper.MainLooper.NextDue <= Clock;

        /// <summary>
        /// Runs the main looper until nothing has been posted for <paramref name="quiet"/> (default 250 ms)
        /// or <paramref name="timeout"/> (default 30 s) passes; true when it went quiet.
        /// </summary>
        public static bool RunUntilIdle(TimeSpan? quiet = null, TimeSpan? timeout = null)
        {
            CheckMainThread();
            var quietFor = quiet ?? TimeSpan.FromMilliseconds(250);
            var deadline = Watch.Elapsed + (timeout ?? TimeSpan.FromSeconds(30));
            var quietSince = Watch.Elapsed;
            while (Watch.Elapsed < deadline)
            {
                if (RunPending() > 0)
                {
                    quietSince = Watch.Elapsed;
                    continue;
                }
                var idle = Watch.Elapsed - quietSince;
                if (idle >= quietFor) return true;
                var wait = quietFor - idle;
                if (wait > TimeSpan.FromMilliseconds(25)) wait = TimeSpan.FromMilliseconds(25);
                Looper.MainLooper.Signal.WaitOne(wait);
            }
            return false;
        }

        private static void CheckMainThread()
        {
            if (Looper.MainLooper.Thread == null) throw new InvalidOperationException("Boot the app first: Emulator.Boot makes the calling thread the main thread.");
            if (!Looper.MainLooper.IsCurrentThread) throw new InvalidOperationException("The main looper runs on the thread that booted the app.");
        }

        // ------------------------------------------------------------- boot

        /// <summary>Boots the app whose Application (or launcher activity) is in the assembly that holds <typeparamref name="T"/>.</summary>
        public static Android.App.Application Boot<T>() => Boot(typeof(T).Assembly);

        /// <summary>
        /// Boots the app as Android does: makes the calling thread the main thread (with a
        /// SynchronizationContext on the main looper), reads the app's Resource ids and manifest, creates
        /// the [Application] class and calls OnCreate, then launches the MainLauncher activity (its
        /// life cycle runs when the looper runs). On the first boot of a data folder the app's Firebase
        /// instance-id services are told about the new push token.
        /// </summary>
        public static Android.App.Application Boot(Assembly appAssembly)
        {
            if (Application != null) throw new InvalidOperationException("The app is already running; one boot per process.");
            AppAssembly = appAssembly ?? throw new ArgumentNullException(nameof(appAssembly));
            Looper.MainLooper.Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext());
            ResourceTable.Load(appAssembly);
            ReadManifest();
            var firstBoot = !File.Exists(TokenPath);
            var app = CreateApplication(appAssembly);
            Application = app;
            Android.App.Application.Context = app;
            app.OnCreate();
            if (firstBoot)
            {
                var token = PushToken;
                Post(() => NotifyTokenRefresh());
            }
            Launch();
            return app;
        }

        private static Android.App.Application CreateApplication(Assembly assembly)
        {
            var types = SafeTypes(assembly).Where(t => typeof(Android.App.Application).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            var type = types.FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>(false) != null) ?? types.FirstOrDefault() ?? typeof(Android.App.Application);
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var ctor = type.GetConstructor(flags, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
            try
            {
                if (ctor != null) return (Android.App.Application)ctor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer });
                return (Android.App.Application)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw e.InnerException;
            }
        }

        private static IEnumerable<Type> SafeTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        private static void ReadManifest()
        {
            PackageName = AppAssembly.GetName().Name.ToLowerInvariant();
            VersionName = AppAssembly.GetName().Version?.ToString(2) ?? "1.0";
            VersionCode = 1;
            var label = SafeTypes(AppAssembly).Select(t => t.GetCustomAttribute<ApplicationAttribute>(false)?.Label).FirstOrDefault(l => l != null);
            foreach (var candidate in new[] { "AndroidManifest.xml", Path.Combine("Properties", "AndroidManifest.xml") })
            {
                var path = Path.Combine(AppDirectory, candidate);
                if (!File.Exists(path)) continue;
                try
                {
                    var doc = XDocument.Load(path);
                    XNamespace android = "http://schemas.android.com/apk/res/android";
                    PackageName = (string)doc.Root.Attribute("package") ?? PackageName;
                    VersionName = (string)doc.Root.Attribute(android + "versionName") ?? VersionName;
                    if (int.TryParse((string)doc.Root.Attribute(android + "versionCode"), out var code)) VersionCode = code;
                    label = label ?? (string)doc.Root.Element("application")?.Attribute(android + "label");
                }
                catch (Exception e)
                {
                    Log("Emulator", "W cannot read " + path + ": " + e.Message);
                }
                break;
            }
            if (label != null)
            {
                try { AppLabel = ResourceTable.ResolveText(label); } catch (Exception) { AppLabel = label; }
            }
        }

        /// <summary>The activity class marked [Activity(MainLauncher = true)].</summary>
        public static Type LauncherActivity => AppAssembly == null ? null : SafeTypes(AppAssembly).FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>(false)?.MainLauncher == true);

        /// <summary>Taps the app's icon: brings the running task to the front, or starts the launcher activity.</summary>
        public static void Launch()
        {
            Post(() =>
            {
                if (ActivityManager.BringToFront()) return;
                var launcher = LauncherActivity ?? throw new InvalidOperationException("No activity of " + AppAssembly?.GetName().Name + " has MainLauncher = true");
                var intent = new Intent(Application, launcher).SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask);
                ActivityManager.StartActivity(intent, null, -1, null);
            });
        }

        // ------------------------------------------------------------- screen

        /// <summary>The activity on top of the app's task (null when none).</summary>
        public static Activity TopActivity => ActivityManager.Top;

        /// <summary>The app's activities, bottom to top.</summary>
        public static IReadOnlyList<Activity> Activities => ActivityManager.Activities;

        /// <summary>True after the app went to the background (MoveTaskToBack or Home); <see cref="Launch"/> brings it back.</summary>
        public static bool IsInBackground => ActivityManager.InBackground;

        /// <summary>Dialogs on screen, oldest first.</summary>
        public static IReadOnlyList<Dialog> Dialogs { get { lock (DialogList) return DialogList.ToList(); } }

        /// <summary>The dialog the user sees on top of the top activity, or null.</summary>
        public static Dialog TopDialog
        {
            get
            {
                if (IsInBackground || OpenIntent != null) return null;
                var top = TopActivity;
                lock (DialogList) return DialogList.LastOrDefault(d => !d.IsOverlay && (d.OwnerActivity == null || d.OwnerActivity == top));
            }
        }

        /// <summary>Progress overlays on screen (busy HUDs), oldest first.</summary>
        public static IReadOnlyList<Dialog> Overlays
        {
            get
            {
                if (IsInBackground || OpenIntent != null) return new List<Dialog>();
                var top = TopActivity;
                lock (DialogList) return DialogList.Where(d => d.IsOverlay && (d.OwnerActivity == null || d.OwnerActivity == top)).ToList();
            }
        }

        internal static void AddDialog(Dialog dialog) { lock (DialogList) DialogList.Add(dialog); }
        internal static void RemoveDialog(Dialog dialog) { lock (DialogList) DialogList.Remove(dialog); }

        /// <summary>Toasts shown, oldest first.</summary>
        public static IReadOnlyList<ToastRecord> Toasts { get { lock (ToastList) return ToastList.ToList(); } }

        public static void ClearToasts() { lock (ToastList) ToastList.Clear(); }

        internal static void AddToast(Toast toast)
        {
            var record = new ToastRecord(toast);
            lock (ToastList) ToastList.Add(record);
            Log("Toast", "I " + record.Text);
        }

        /// <summary>Every intent the app started for another app, oldest first.</summary>
        public static IReadOnlyList<StartedIntent> StartedIntents { get { lock (ActivityManager.AllIntents) return ActivityManager.AllIntents.ToList(); } }

        /// <summary>The other app's screen now covering the app (browser, mail...), or null.</summary>
        public static StartedIntent OpenIntent => ActivityManager.OpenExternal;

        /// <summary>Closes the other app's screen and returns to the app, with a result for StartActivityForResult (e.g. a picked image).</summary>
        public static bool CloseOpenIntent(Result result = Result.Canceled, Intent data = null) => ActivityManager.CloseExternal(result, data);

        /// <summary>The options menu of the top activity (built after it resumed; rebuilt when invalidated).</summary>
        public static MenuImpl OptionsMenu => TopActivity?.OptionsMenu;

        /// <summary>
        /// Selects a menu item of the top activity by its id's name, its title, or "home" for the action
        /// bar's home/up button. False when there is no such visible, enabled item.
        /// </summary>
        public static bool SelectMenuItem(string nameOrTitle)
        {
            var activity = TopActivity;
            if (activity == null) return false;
            IMenuItem item;
            if (string.Equals(nameOrTitle, "home", StringComparison.OrdinalIgnoreCase) || string.Equals(nameOrTitle, "up", StringComparison.OrdinalIgnoreCase))
            {
                item = new MenuImpl().Add(0, Android.Resource.Id.Home, 0, "home");
            }
            else
            {
                item = activity.OptionsMenu?.Items.FirstOrDefault(i => i.IsVisible && (string.Equals(i.IdName, nameOrTitle, StringComparison.OrdinalIgnoreCase) || string.Equals(i.Title, nameOrTitle, StringComparison.OrdinalIgnoreCase)));
                if (item == null || !item.IsEnabled) return false;
            }
            SelectMenuItem(item);
            return true;
        }

        /// <summary>Selects a menu item of the top activity (the activity, then its fragments, handle it).</summary>
        public static bool SelectMenuItem(IMenuItem item) => ActivityManager.SelectMenuItem(TopActivity, item);

        /// <summary>
        /// The back key: closes another app's screen, cancels the top (cancelable) dialog, or calls the
        /// top activity's OnBackPressed.
        /// </summary>
        public static void PressBack()
        {
            if (CloseOpenIntent()) return;
            var dialog = TopDialog;
            if (dialog != null)
            {
                if (dialog.Cancelable) dialog.Cancel();
                return;
            }
            var activity = TopActivity;
            if (activity == null || IsInBackground) return;
            if (!activity.PerformKeyUp(Keycode.Back)) activity.OnBackPressed();
        }

        /// <summary>The home key: the app goes to the background.</summary>
        public static void PressHome() => ActivityManager.MoveTaskToBack();

        /// <summary>A key of the keyboard on the top activity (OnKeyDown/OnKeyUp), e.g. Enter.</summary>
        public static bool PressKey(Keycode key) => TopActivity?.PerformKeyUp(key) ?? false;

        /// <summary>Finds a shown view by its id name on the screen in front: the top dialog when one is open, else the top activity.</summary>
        public static View FindView(string idName) => ShownViews().FirstOrDefault(v => v.IdName == idName);

        /// <summary>Finds a shown view by the text it shows on the screen in front, one that takes taps first.</summary>
        public static View FindViewByText(string text) => ShownViews().Where(v => v is TextView t && t.Text == text).OrderBy(v => !v.HasClickHandlers).FirstOrDefault();

        private static IEnumerable<View> ShownViews()
        {
            var root = TopDialog?.Window.DecorView ?? TopActivity?.Window.DecorView;
            return root == null ? Enumerable.Empty<View>() : root.Traverse().Where(v => v.IsShown);
        }

        /// <summary>A text picture of the screen: the top activity (title, menu, shown views) or the open dialog.</summary>
        public static string DescribeScreen()
        {
            var sb = new StringBuilder();
            if (OpenIntent != null) { sb.AppendLine("[other app] " + OpenIntent); return sb.ToString(); }
            if (IsInBackground) { sb.AppendLine("[home screen]"); return sb.ToString(); }
            var activity = TopActivity;
            if (activity == null) { sb.AppendLine("[no activity]"); return sb.ToString(); }
            sb.AppendLine("[" + activity.GetType().Name + "] " + activity.Title);
            if (activity.ActionBar.DisplayHomeAsUpEnabled) sb.AppendLine("  home: up");
            var tabs = activity.ActionBar.Tabs;
            if (tabs.Count > 0)
                sb.AppendLine("  tabs: " + string.Join(" | ", tabs.Select(t => t == activity.ActionBar.SelectedTab ? "*" + t.Text + "*" : t.Text)));
            var menu = activity.OptionsMenu;
            if (menu != null && menu.HasVisibleItems)
                sb.AppendLine("  menu: " + string.Join(", ", menu.Items.Where(i => i.IsVisible).Select(i => i.ToString())));
            foreach (var child in activity.Window.ContentParent.DisplayedChildren) Describe(child, sb, 1);
            foreach (var overlay in Overlays) sb.AppendLine("[busy] " + overlay.Message);
            var dialog = TopDialog;
            if (dialog != null)
            {
                sb.AppendLine("[dialog] " + dialog.Title);
                if (dialog.Message != null) sb.AppendLine("  " + dialog.Message);
                if (dialog.Items != null) for (var i = 0; i < dialog.Items.Count; i++) sb.AppendLine("  " + i + ": " + dialog.Items[i]);
                if (dialog.ContentView != null) Describe(dialog.ContentView, sb, 1);
                if (dialog is DatePickerDialog picker) sb.AppendLine("  date: " + picker.DatePicker.DateTime.ToString("yyyy-MM-dd"));
                foreach (var b in dialog.Buttons) sb.AppendLine("  [" + b.Key.ToString().ToLowerInvariant() + "] " + b.Value);
            }
            return sb.ToString();
        }

        /// <summary>Appends the shown views under a view, one a line, indented by depth.</summary>
        public static void Describe(View view, StringBuilder sb, int depth)
        {
            if (view.Visibility != ViewStates.Visible) return;
            var line = DescribeView(view);
            if (line != null) sb.Append(' ', depth * 2).AppendLine(line);
            if (view is ViewGroup group)
                foreach (var child in group.DisplayedChildren)
                    Describe(child, sb, line != null ? depth + 1 : depth);
        }

        /// <summary>One line for a view: class, id name and state; null for plain layout containers without an id.</summary>
        public static string DescribeView(View view)
        {
            var name = view.GetType().Name + (view.IdName != null ? "#" + view.IdName : "");
            var parts = new List<string>();
            switch (view)
            {
                case CompoundButton cb:
                    parts.Add("\"" + cb.Text + "\"");
                    parts.Add(cb.Checked ? "[x]" : "[ ]");
                    break;
                case EditText et:
                    parts.Add("\"" + et.Text + "\"");
                    if (!string.IsNullOrEmpty(et.Hint)) parts.Add("hint=\"" + et.Hint + "\"");
                    if (et.Error != null) parts.Add("error=\"" + et.Error + "\"");
                    break;
                case TextView tv:
                    parts.Add("\"" + tv.Text + "\"");
                    if (tv.Error != null) parts.Add("error=\"" + tv.Error + "\"");
                    break;
                case ImageView iv:
                    if (iv.ImageName != null) parts.Add("image=" + iv.ImageName);
                    break;
                case ProgressBar pb:
                    parts.Add(pb.Indeterminate ? "busy" : pb.Progress + "/" + pb.Max);
                    break;
                case AbsSpinner sp:
                    parts.Add("selected=\"" + sp.SelectedText + "\"");
                    break;
                case AdapterView av:
                    parts.Add(av.Count + " items");
                    break;
                case Android.Webkit.WebView wv:
                    parts.Add("\"" + wv.PlainText + "\"");
                    break;
            }
            if (!view.Enabled) parts.Add("(disabled)");
            if (view.Selected && view.Clickable && view is TextView) parts.Add("(selected)");
            for (var i = 0; i < parts.Count; i++) parts[i] = parts[i].Replace("\r\n", " ").Replace('\n', ' ');
            var plainContainer = parts.Count == 0 && view.IdName == null && view.GetType().Namespace == "Android.Widget" && view is ViewGroup && !view.HasClickHandlers;
            if (plainContainer) return null;
            return parts.Count == 0 ? name : name + " " + string.Join(" ", parts);
        }

        // ------------------------------------------------------------- notifications and push

        /// <summary>Notifications in the shade, oldest first.</summary>
        public static IReadOnlyList<PostedNotification> Notifications { get { lock (NotificationList) return NotificationList.ToList(); } }

        internal static void PostNotification(string tag, int id, Notification notification)
        {
            lock (NotificationList)
            {
                NotificationList.RemoveAll(n => n.Tag == tag && n.Id == id);
                NotificationList.Add(new PostedNotification(tag, id, notification));
            }
            Log("NotificationManager", "I notify " + id + ": " + notification);
        }

        internal static void CancelNotification(string tag, int id) { lock (NotificationList) NotificationList.RemoveAll(n => n.Tag == tag && n.Id == id); }
        internal static void CancelAllNotifications() { lock (NotificationList) NotificationList.Clear(); }

        /// <summary>Taps a notification: its content intent starts (the app comes to the front); auto-cancel ones go away.</summary>
        public static bool TapNotification(int index)
        {
            PostedNotification posted;
            lock (NotificationList)
            {
                if (index < 0 || index >= NotificationList.Count) return false;
                posted = NotificationList[index];
                if (posted.Notification.Flags.HasFlag(NotificationFlags.AutoCancel)) NotificationList.Remove(posted);
            }
            var pending = posted.Notification.ContentIntent;
            if (pending == null) return true;
            try { pending.Send(); }
            catch (PendingIntent.CanceledException e) { Log("NotificationManager", "W " + e.Message); }
            return true;
        }

        /// <summary>The app's push token (made on first use, kept in the data folder).</summary>
        public static string PushToken
        {
            get
            {
                if (_pushToken != null) return _pushToken;
                var path = TokenPath;
                if (File.Exists(path)) return _pushToken = File.ReadAllText(path).Trim();
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                _pushToken = "standin-fcm-" + Guid.NewGuid().ToString("N");
                File.WriteAllText(path, _pushToken);
                return _pushToken;
            }
        }

        private static string TokenPath => Path.Combine(DataDirectory, "firebase", "token");

        internal static void ResetPushToken()
        {
            _pushToken = null;
            if (File.Exists(TokenPath)) File.Delete(TokenPath);
        }

        /// <summary>Topics the app subscribed to.</summary>
        public static IReadOnlyList<string> SubscribedTopics { get { lock (Topics) return Topics.ToList(); } }
        internal static void SubscribeTopic(string topic) { lock (Topics) if (!Topics.Contains(topic)) Topics.Add(topic); }
        internal static void UnsubscribeTopic(string topic) { lock (Topics) Topics.Remove(topic); }

        private static void NotifyTokenRefresh()
        {
            foreach (var type in SafeTypes(AppAssembly).Where(t => typeof(Firebase.Iid.FirebaseInstanceIdService).IsAssignableFrom(t) && !t.IsAbstract))
            {
                var service = (Firebase.Iid.FirebaseInstanceIdService)Activator.CreateInstance(type, true);
                service.OnCreate();
                service.OnTokenRefresh();
                service.OnDestroy();
            }
        }

        /// <summary>
        /// A push message arrives: each FirebaseMessagingService of the app gets OnMessageReceived on a
        /// worker thread (as on Android); this waits for it. Errors are reported as crashes.
        /// </summary>
        public static void DeliverPush(IDictionary<string, string> data, string title = null, string body = null)
        {
            var services = SafeTypes(AppAssembly).Where(t => typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            foreach (var type in services)
            {
                var worker = new Thread(() =>
                {
                    try
                    {
                        var service = (Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(type, true);
                        service.OnCreate();
                        service.OnMessageReceived(new Firebase.Messaging.RemoteMessage(data, title, body));
                        service.OnDestroy();
                    }
                    catch (Exception e)
                    {
                        ReportCrash(e);
                    }
                }) { IsBackground = true, Name = "Firebase-Messaging" };
                worker.Start();
                worker.Join();
            }
        }

        // ------------------------------------------------------------- logcat and crashes

        /// <summary>Log lines (android.util.Log and the stand-in's own), oldest first.</summary>
        public static IReadOnlyList<string> Logcat { get { lock (LogLines) return LogLines.ToList(); } }

        /// <summary>Also write log lines to standard error.</summary>
        public static bool EchoLog { get; set; } = IsTrue(System.Environment.GetEnvironmentVariable("ANDROID_STANDIN_LOG"));

        public static void Log(string tag, string message)
        {
            var line = DateTime.Now.ToString("HH:mm:ss.fff") + " " + tag + ": " + message;
            lock (LogLines)
            {
                LogLines.Add(line);
                if (LogLines.Count > 5000) LogLines.RemoveRange(0, 1000);
            }
            if (EchoLog) Console.Error.WriteLine(line);
        }

        /// <summary>Exceptions the app left unhandled on the main thread (on Android these end the app).</summary>
        public static IReadOnlyList<Exception> Crashes { get { lock (CrashList) return CrashList.ToList(); } }

        /// <summary>Raised for each unhandled exception.</summary>
        public static event Action<Exception> Crashed;

        internal static void ReportCrash(Exception e)
        {
            if (e is TargetInvocationException tie && tie.InnerException != null) e = tie.InnerException;
            lock (CrashList) CrashList.Add(e);
            Log("AndroidRuntime", "E FATAL EXCEPTION: " + e);
            Console.Error.WriteLine("AndroidRuntime: FATAL EXCEPTION in the app: " + e);
            Crashed?.Invoke(e);
        }
    }
}
