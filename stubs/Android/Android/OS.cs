// Stand-in for Android.OS of Xamarin.Android: Bundle, Build, Environment, and the main Looper/Handler that the device pumps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Emulation;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Base = 1, Honeycomb = 11, IceCreamSandwich = 14, JellyBean = 16, JellyBeanMr1 = 17, Kitkat = 19,
        Lollipop = 21, M = 23, N = 24, O = 26, OMr1 = 27, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33,
    }

    public static class Build
    {
        public static string Model => "StandIn " + (Emulator.IsTablet ? "Tablet" : "Phone");
        public static string Manufacturer => "StandIn";
        public static string Product => Emulator.IsTablet ? "standin_tablet" : "standin_phone";
        public static string Brand => "standin";
        public static string Device => Product;

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => Emulator.SdkInt;
            /// <summary>
            /// Only "10" or "9" here, so an SdkInt of 33 still reports "10"; Android gives the
            /// release of the running system.
            /// </summary>
            public static string Release => ((int)Emulator.SdkInt >= 29 ? "10" : "9");
        }
    }

    public interface IParcelable
    {
    }

    /// <summary>A map of values, as Android's Bundle.</summary>
    public class Bundle : Java.Lang.Object, IParcelable
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Bundle() { }
        public Bundle(Bundle other)
        {
            if (other != null) foreach (var pair in other._values) _values[pair.Key] = pair.Value;
        }

        public ICollection<string> KeySet() => _values.Keys.ToList();
        public int Size() => _values.Count;
        public bool IsEmpty => _values.Count == 0;
        public bool ContainsKey(string key) => key != null && _values.ContainsKey(key);
        public void Remove(string key) => _values.Remove(key);
        public void Clear() => _values.Clear();
        public void PutAll(Bundle other) { if (other != null) foreach (var pair in other._values) _values[pair.Key] = pair.Value; }

        public object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public void PutString(string key, string value) => _values[key] = value;
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutLong(string key, long value) => _values[key] = value;
        public void PutBoolean(string key, bool value) => _values[key] = value;
        public void PutFloat(string key, float value) => _values[key] = value;
        public void PutDouble(string key, double value) => _values[key] = value;
        public void PutStringArray(string key, string[] value) => _values[key] = value;
        public void PutParcelable(string key, IParcelable value) => _values[key] = value;
        public void PutBundle(string key, Bundle value) => _values[key] = value;

        public string GetString(string key) => Get(key) as string;
        public string GetString(string key, string defaultValue) => Get(key) as string ?? defaultValue;
        public int GetInt(string key) => GetInt(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key) is int v ? v : defaultValue;
        public long GetLong(string key) => GetLong(key, 0);
        /// <summary>
        /// An int stored under the key is read as a long here; Android's getLong returns the
        /// default for a value put as an int.
        /// </summary>
        public long GetLong(string key, long defaultValue) => Get(key) is long v ? v : Get(key) is int i ? i : defaultValue;
        public bool GetBoolean(string key) => GetBoolean(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Get(key) is bool v ? v : defaultValue;
        public float GetFloat(string key) => Get(key) is float v ? v : 0f;
        public double GetDouble(string key) => Get(key) is double v ? v : 0d;
        public string[] GetStringArray(string key) => Get(key) as string[];
        public Java.Lang.Object GetParcelable(string key) => Get(key) as Java.Lang.Object;
        public Bundle GetBundle(string key) => Get(key) as Bundle;

        public override string ToString() => "Bundle[{" + string.Join(", ", _values.Select(p => p.Key + "=" + p.Value)) + "}]";
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";
        public const string DirectoryDownloads = "Download";
        public const string MediaMounted = "mounted";

        /// <summary>Shared storage: the "external" folder inside the device's data folder.</summary>
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var path = System.IO.Path.Combine(Emulator.DataDirectory, "external");
                System.IO.Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }

        public static Java.IO.File DataDirectory => new Java.IO.File(Emulator.DataDirectory);
        public static string ExternalStorageState => MediaMounted;

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(ExternalStorageDirectory, type);
        }
    }

    /// <summary>
    /// The message loop of a thread. The main looper belongs to the thread that boots the app
    /// (<see cref="Emulator.Boot(System.Reflection.Assembly)"/>); the device runs its queue with
    /// <see cref="Emulator.RunPending"/> or <see cref="Emulator.RunUntilIdle"/>.
    /// </summary>
    public sealed class Looper : Java.Lang.Object
    {
        private sealed class Item
        {
            public long Sequence;
            public TimeSpan Due;
            public Action Action;
            public object Token;
        }

        private static readonly Looper Main = new Looper();
        private readonly object _lock = new object();
        private readonly List<Item> _items = new List<Item>();
        private readonly AutoResetEvent _signal = new AutoResetEvent(false);
        private long _sequence;

        private Looper() { }

        public static Looper MainLooper => Main;

        /// <summary>
        /// Null on every thread but the main one; Android gives a thread its own looper after
        /// Prepare, which does nothing here.
        /// </summary>
        public static Looper MyLooper() => Main.IsCurrentThread ? Main : null;

        public static void Prepare() { }

        public Thread Thread { get; internal set; }

        public bool IsCurrentThread => Thread != null && Thread == Thread.CurrentThread;

        internal WaitHandle Signal => _signal;

        internal void Enqueue(Action action, TimeSpan delay, object token = null)
        {
            if (action == null) return;
            lock (_lock)
            {
                var item = new Item { Sequence = _sequence++, Due = Emulator.Clock + delay, Action = action, Token = token };
                var index = _items.FindIndex(i => i.Due > item.Due);
                if (index < 0) _items.Add(item); else _items.Insert(index, item);
            }
            _signal.Set();
        }

        internal void EnqueueAtFront(Action action)
        {
            lock (_lock)
            {
                _items.Insert(0, new Item { Sequence = _sequence++, Due = TimeSpan.MinValue, Action = action });
            }
            _signal.Set();
        }

        internal void Remove(object token)
        {
            if (token == null) return;
            lock (_lock) _items.RemoveAll(i => ReferenceEquals(i.Token, token));
        }

        /// <summary>Takes the first item that is due, or null.</summary>
        internal Action TakeDue()
        {
            lock (_lock)
            {
                if (_items.Count == 0) return null;
                var first = _items[0];
                if (first.Due > Emulator.Clock) return null;
                _items.RemoveAt(0);
                return first.Action;
            }
        }

        internal TimeSpan? NextDue
        {
            get { lock (_lock) return _items.Count == 0 ? (TimeSpan?)null : _items[0].Due; }
        }

        internal int Count
        {
            get { lock (_lock) return _items.Count; }
        }
    }

    /// <summary>Posts work to a looper (the main looper unless another is given).</summary>
    public class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;

        public Handler() : this(Looper.MainLooper) { }
        public Handler(Looper looper) { _looper = looper ?? Looper.MainLooper; }

        public Looper Looper => _looper;

        public bool Post(Action action)
        {
            _looper.Enqueue(action, TimeSpan.Zero, this);
            return true;
        }

        public bool Post(Java.Lang.IRunnable runnable) => Post(runnable.Run);

        public bool PostDelayed(Action action, long delayMillis)
        {
            _looper.Enqueue(action, TimeSpan.FromMilliseconds(Math.Max(0, delayMillis)), this);
            return true;
        }

        public bool PostDelayed(Java.Lang.IRunnable runnable, long delayMillis) => PostDelayed(runnable.Run, delayMillis);

        /// <summary>
        /// The token is ignored and all of this handler's posts are dropped; Android removes only
        /// the items whose token matches, and removes everything only when the token is null.
        /// </summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) => _looper.Remove(this);
    }
}
