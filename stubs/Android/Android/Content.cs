// Stand-in for Android.Content of Xamarin.Android: Context, Intent, SharedPreferences, dialog interfaces, ContentResolver.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Emulation;
using Android.OS;
using Android.Util;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
        WorldReadable = 1,
        WorldWriteable = 2,
        Append = 32768,
        MultiProcess = 4,
    }

    /// <summary>
    /// The app's environment: resources, preferences, services and activity starts. Every context of the
    /// app shares the one stand-in device (its resources, data folder and activity stack).
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string ConnectivityService = "connectivity";
        public const string WindowService = "window";
        public const string LayoutInflaterService = "layout_inflater";
        public const string InputMethodService = "input_method";
        public const string WifiService = "wifi";
        public const string LocationService = "location";
        public const string ActivityService = "activity";
        public const string ClipboardService = "clipboard";

        protected Context() { }
        protected Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

        public virtual Resources Resources => Resources.Instance;

        public virtual Context ApplicationContext => (Context)Application.Context ?? this;

        public virtual string PackageName => Emulator.PackageName;

        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual AssetManager Assets => AssetManager.Instance;

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        public virtual Resources.Theme Theme => Resources.Theme.Default;

        public virtual Java.IO.File FilesDir => DataSubfolder("files");
        public virtual Java.IO.File CacheDir => DataSubfolder("cache");
        public virtual Java.IO.File ExternalCacheDir => new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory, "cache");

        public Java.IO.File GetExternalFilesDir(string type)
        {
            var file = new Java.IO.File(new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory, "files"), type ?? "");
            file.Mkdirs();
            return file;
        }

        public Java.IO.File GetDir(string name, FileCreationMode mode) => DataSubfolder("app_" + name);

        private static Java.IO.File DataSubfolder(string name)
        {
            var path = Path.Combine(Emulator.DataDirectory, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case NotificationService: return NotificationManager.Instance;
                case ConnectivityService: return Android.Net.ConnectivityManager.Instance;
                case WindowService: return Android.Views.WindowManagerImpl.Instance;
                case LayoutInflaterService: return Android.Views.LayoutInflater.From(this);
                case InputMethodService: return Android.Views.InputMethods.InputMethodManager.Instance;
                // The wifi, location, activity and clipboard names, though defined above, fall
                // here and give null; Android returns their managers.
                default: return null;
            }
        }

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return SharedPreferencesStore.Get(name);
        }

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public Java.Lang.ICharSequence GetText(int resId) => new Java.Lang.String(Resources.GetString(resId));

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => new TypedArray(set, attrs);
        /// <summary>
        /// The default style attribute and resource are ignored here, unlike Android, which falls
        /// back to them for attributes the set lacks.
        /// </summary>
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(set, attrs);

        public virtual void StartActivity(Intent intent)
        {
            ActivityManager.StartActivity(intent, this as Activity, -1, null);
        }

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        /// <summary>
        /// Does nothing in this stub; on Android, registered receivers get the broadcast.
        /// </summary>
        public virtual void SendBroadcast(Intent intent) { }

        /// <summary>
        /// Starts nothing and returns null; Android starts the service and returns its component
        /// name.
        /// </summary>
        public virtual Intent StartService(Intent service) => null;

        /// <summary>
        /// Every permission counts as granted here; Android answers from what the user has granted.
        /// </summary>
        public virtual int CheckSelfPermission(string permission) => (int)Permission.Granted;
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
        protected ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        /// <summary>
        /// Set but never consulted: the members of Context do not delegate to it, unlike Android's
        /// ContextWrapper, which forwards every call to its base context.
        /// </summary>
        public Context BaseContext { get; private set; }

        protected virtual void AttachBaseContext(Context @base) { BaseContext = @base; }
    }

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        MultipleTask = 0x08000000,
        ClearTop = 0x04000000,
        ForwardResult = 0x02000000,
        PreviousIsTop = 0x01000000,
        ExcludeFromRecents = 0x00800000,
        BroughtToFront = 0x00400000,
        ResetTaskIfNeeded = 0x00200000,
        LaunchedFromHistory = 0x00100000,
        ClearWhenTaskReset = 0x00080000,
        NewDocument = 0x00080000,
        NoUserAction = 0x00040000,
        ReorderToFront = 0x00020000,
        NoAnimation = 0x00010000,
        ClearTask = 0x00008000,
        TaskOnHome = 0x00004000,
        RetainInRecents = 0x00002000,
        LaunchAdjacent = 0x00001000,
        GrantReadUriPermission = 0x00000001,
        GrantWriteUriPermission = 0x00000002,
    }

    /// <summary>An intent: an explicit activity (Component) or an action for another app (recorded by the device).</summary>
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionEdit = "android.intent.action.EDIT";
        public const string ActionInsert = "android.intent.action.INSERT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraCc = "android.intent.extra.CC";
        public const string ExtraBcc = "android.intent.extra.BCC";

        private Bundle _extras;
        private readonly List<string> _categories = new List<string>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(Intent other)
        {
            if (other == null) return;
            Action = other.Action; Data = other.Data; Component = other.Component; Flags = other.Flags; Type = other.Type;
            if (other._extras != null) _extras = new Bundle(other._extras);
            _categories.AddRange(other._categories);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }

        /// <summary>The activity class of an explicit intent.</summary>
        public Type Component { get; set; }

        /// <summary>
        /// Gives an empty collection when no category was added, where Android gives null.
        /// </summary>
        public ICollection<string> Categories => _categories;

        /// <summary>The extras, or null when none were put (as on Android).</summary>
        public Bundle Extras => _extras == null ? null : new Bundle(_extras);

        public Intent SetAction(string action) { Action = action; return this; }
        /// <summary>
        /// Leaves Type as it is; Android's SetData clears a type set earlier.
        /// </summary>
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        /// <summary>
        /// Leaves Data as it is; Android's SetType clears data set earlier.
        /// </summary>
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetClass(Context packageContext, Type type) { Component = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        /// <summary>
        /// Duplicates are kept in a list here; Android stores categories as a set, so adding one
        /// twice has no effect.
        /// </summary>
        public Intent AddCategory(string category) { _categories.Add(category); return this; }
        public bool HasCategory(string category) => _categories.Contains(category);

        private Intent Put(string name, object value)
        {
            if (_extras == null) _extras = new Bundle();
            switch (value)
            {
                case string s: _extras.PutString(name, s); break;
                case int i: _extras.PutInt(name, i); break;
                case long l: _extras.PutLong(name, l); break;
                case bool b: _extras.PutBoolean(name, b); break;
                case float f: _extras.PutFloat(name, f); break;
                case double d: _extras.PutDouble(name, d); break;
                case string[] a: _extras.PutStringArray(name, a); break;
                case Bundle bundle: _extras.PutBundle(name, bundle); break;
                default: _extras.PutParcelable(name, value as IParcelable); break;
            }
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, float value) => Put(name, value);
        public Intent PutExtra(string name, double value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        public Intent PutExtra(string name, Bundle value) => Put(name, value);
        public Intent PutExtra(string name, IParcelable value) => Put(name, value);
        public Intent PutExtras(Bundle extras) { if (_extras == null) _extras = new Bundle(); _extras.PutAll(extras); return this; }

        public bool HasExtra(string name) => _extras != null && _extras.ContainsKey(name);
        public string GetStringExtra(string name) => _extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => _extras == null ? defaultValue : _extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => _extras == null ? defaultValue : _extras.GetLong(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => _extras == null ? defaultValue : _extras.GetBoolean(name, defaultValue);
        public string[] GetStringArrayExtra(string name) => _extras?.GetStringArray(name);
        public Java.Lang.Object GetParcelableExtra(string name) => _extras?.GetParcelable(name);
        public Bundle GetBundleExtra(string name) => _extras?.GetBundle(name);
        public void RemoveExtra(string name) => _extras?.Remove(name);

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (Flags != 0) parts.Add("flg=0x" + ((int)Flags).ToString("x"));
            if (Component != null) parts.Add("cmp=" + Component.FullName);
            if (_extras != null) parts.Add("(has extras)");
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    public interface ISharedPreferences
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        bool GetBoolean(string key, bool defValue);
        float GetFloat(string key, float defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
        ICollection<string> GetStringSet(string key, ICollection<string> defValues);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    public interface IDialogInterface
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnDismissListener
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnCancelListener
    {
        void OnCancel(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnClickListener
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    /// <summary>Answers queries on the media store for images the device has handed to the app.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        /// <summary>
        /// Selection, its arguments and sort order are ignored; the cursor has at most one row,
        /// filled only for the _data and _display_name columns and null for every other column,
        /// whereas Android's media store runs the query.
        /// </summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            if (uri == null) return null;
            var path = MediaFiles.PathFor(uri);
            var columns = projection ?? new[] { "_data" };
            var row = columns.Select(c => c == "_data" ? path : c == "_display_name" ? Path.GetFileName(path ?? "") : null).ToArray();
            return new SimpleCursor(columns, path == null ? new List<object[]>() : new List<object[]> { row });
        }

        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            var path = MediaFiles.PathFor(uri);
            if (path == null || !File.Exists(path)) throw new Java.IO.FileNotFoundException(uri?.ToString());
            return File.OpenRead(path);
        }
    }
}
