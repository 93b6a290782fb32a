// Stand-in for Android's activity manager: the app's task (an activity stack), launch modes and flags, NoHistory, results, and other apps' screens opened by implicit intents.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.Content
{
    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }
}

namespace Android.Emulation
{
    /// <summary>An intent the app started for another app (browser, mail, gallery...).</summary>
    public sealed class StartedIntent
    {
        internal StartedIntent(Intent intent, Activity source, int requestCode, object requester)
        {
            Intent = intent;
            Source = source;
            RequestCode = requestCode;
            Requester = requester;
            Time = DateTime.Now;
        }

        public Intent Intent { get; }
        public Activity Source { get; }
        public int RequestCode { get; }
        internal object Requester { get; }
        public DateTime Time { get; }

        /// <summary>True while the other app's screen covers the app.</summary>
        public bool IsOpen { get; internal set; }

        public string Action => Intent.Action;
        public string Data => Intent.DataString;

        public override string ToString() => Intent.Action + (Intent.Data != null ? " " + Intent.Data : "") + (Intent.Type != null ? " (" + Intent.Type + ")" : "");
    }

    /// <summary>The app's task: activities from bottom to top, driven through their life cycle on the main looper.</summary>
    internal static class ActivityManager
    {
        private static readonly List<Activity> Stack = new List<Activity>();
        private static readonly List<StartedIntent> Externals = new List<StartedIntent>();
        internal static readonly List<StartedIntent> AllIntents = new List<StartedIntent>();

        internal static bool InBackground { get; private set; }

        internal static IReadOnlyList<Activity> Activities => Stack.ToList();

        internal static Activity Top => Stack.LastOrDefault(a => !a.IsFinishing && a.State != ActivityState.Destroyed);

        internal static StartedIntent OpenExternal => Externals.LastOrDefault();

        private static void Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        public static void StartActivity(Intent intent, Activity source, int requestCode, object requester)
        {
            if (intent == null) throw new ArgumentNullException(nameof(intent));
            if (intent.Component != null && !typeof(Activity).IsAssignableFrom(intent.Component))
                throw new ActivityNotFoundException("Unable to find explicit activity class " + intent.Component.FullName);
            var copy = new Intent(intent);
            // Every implicit intent counts as another app's screen. Intent filters of the app's
            // own activities are never matched, and no ActivityNotFoundException comes when
            // nothing would handle the intent, both of which Android does.
            if (copy.Component == null)
            {
                var record = new StartedIntent(copy, source, requestCode, requester);
                lock (AllIntents) AllIntents.Add(record);
                Post(() => OpenExternalScreen(record));
                return;
            }
            Post(() => Launch(copy, source, requestCode, requester));
        }

        private static void OpenExternalScreen(StartedIntent record)
        {
            record.IsOpen = true;
            Externals.Add(record);
            var top = Top;
            if (top == null || InBackground) return;
            if (top.State == ActivityState.Resumed) top.PerformPause();
            if (top.State == ActivityState.Paused) top.PerformStop();
        }

        /// <summary>Closes the top screen of another app, delivering its result when one was asked for.</summary>
        public static bool CloseExternal(Result result, Intent data)
        {
            var record = Externals.LastOrDefault();
            if (record == null) return false;
            Externals.Remove(record);
            record.IsOpen = false;
            if (record.RequestCode >= 0) DeliverResult(record.Source, record.Requester, record.RequestCode, result, data);
            if (Externals.Count == 0 && !InBackground) ResumeTop();
            return true;
        }

        private static void DeliverResult(Activity target, object requester, int requestCode, Result result, Intent data)
        {
            if (requester is AndroidX.Fragment.App.Fragment fx) { fx.DeliverActivityResult(requestCode, result, data); return; }
            if (requester is Android.App.Fragment fp) { fp.DeliverActivityResult(requestCode, result, data); return; }
            if (target != null && target.State != ActivityState.Destroyed) target.PerformActivityResult(requestCode, result, data);
        }

        private static void ResumeTop()
        {
            var top = Top;
            if (top == null) return;
            if (top.State == ActivityState.Stopped)
            {
                top.PerformRestart();
                top.PerformStart();
            }
            if (top.State == ActivityState.Started || top.State == ActivityState.Paused)
            {
                top.PerformResume();
                Post(() => BuildOptionsMenu(top));
            }
        }

        private static void Launch(Intent intent, Activity source, int requestCode, object requester)
        {
            var type = intent.Component;
            var attribute = type.GetCustomAttribute<ActivityAttribute>(false);
            // Launch modes act within one task here: SingleTask and SingleInstance only reuse an
            // existing instance in this stack. Android starts a SingleInstance activity, and a
            // NewTask launch with another affinity, in a separate task.
            var launchMode = attribute?.LaunchMode ?? LaunchMode.Multiple;
            var flags = intent.Flags;

            if (InBackground || Externals.Count > 0)
            {
                if (source == null || InBackground) { foreach (var e in Externals) e.IsOpen = false; Externals.Clear(); }
                InBackground = false;
            }

            var previous = Top;
            var live = Stack.Where(a => !a.IsFinishing && a.State != ActivityState.Destroyed).ToList();

            if (flags.HasFlag(ActivityFlags.NewTask) && flags.HasFlag(ActivityFlags.ClearTask))
            {
                foreach (var a in live) a.IsFinishing = true;
            }
            else
            {
                var existing = live.LastOrDefault(a => a.GetType() == type);
                var singleTop = flags.HasFlag(ActivityFlags.SingleTop) || launchMode == LaunchMode.SingleTop;
                if (existing != null && (launchMode == LaunchMode.SingleTask || launchMode == LaunchMode.SingleInstance || flags.HasFlag(ActivityFlags.ClearTop)))
                {
                    var above = live.Skip(live.IndexOf(existing) + 1).ToList();
                    var reuse = launchMode != LaunchMode.Multiple || singleTop;
                    if (reuse)
                    {
                        foreach (var a in above) a.IsFinishing = true;
                        var resumed = Stack.LastOrDefault(a => a.State == ActivityState.Resumed);
                        if (resumed != null) resumed.PerformPause();
                        DeliverNewIntent(existing, intent);
                        CleanUp(existing);
                        return;
                    }
                    foreach (var a in above) a.IsFinishing = true;
                    existing.IsFinishing = true;
                }
                else if (existing != null && existing == live.LastOrDefault() && singleTop)
                {
                    if (existing.State == ActivityState.Resumed) existing.PerformPause();
                    DeliverNewIntent(existing, intent);
                    CleanUp(existing);
                    return;
                }
            }

            var current = Stack.LastOrDefault(a => a.State == ActivityState.Resumed);
            if (current != null) current.PerformPause();

            Activity activity;
            try
            {
                activity = (Activity)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                Emulator.ReportCrash(e.InnerException ?? e);
                ResumeTop();
                return;
            }
            activity.Intent = intent;
            activity.RequestCode = requestCode;
            activity.ResultTo = requestCode >= 0 ? source : null;
            activity.ResultWho = requester;
            Stack.Add(activity);
            Emulator.Log("ActivityManager", "I START " + intent);
            try
            {
                activity.PerformCreate(null);
                if (!activity.IsFinishing)
                {
                    activity.PerformStart();
                    if (!activity.IsFinishing)
                    {
                        activity.PerformResume();
                        Post(() => BuildOptionsMenu(activity));
                    }
                }
            }
            catch (Exception e)
            {
                Emulator.ReportCrash(e);
                activity.IsFinishing = true;
            }

            if (previous != null && previous != activity && !previous.IsFinishing)
            {
                var noHistory = (previous.Attribute?.NoHistory ?? false) || previous.Intent != null && previous.Intent.Flags.HasFlag(ActivityFlags.NoHistory);
                if (noHistory) previous.IsFinishing = true;
            }

            if (activity.IsFinishing)
            {
                Destroy(activity);
                ResumeTop();
            }
            CleanUp(activity.IsFinishing ? null : activity);
        }

        private static void DeliverNewIntent(Activity existing, Intent intent)
        {
            if (existing.State == ActivityState.Stopped)
            {
                existing.PerformRestart();
                existing.PerformStart();
            }
            existing.PerformNewIntent(intent);
            if (!existing.IsFinishing && existing.State != ActivityState.Resumed)
            {
                existing.PerformResume();
                Post(() => BuildOptionsMenu(existing));
            }
        }

        /// <summary>Stops what the new top covers and destroys what is finishing.</summary>
        private static void CleanUp(Activity top)
        {
            foreach (var a in Stack.ToList())
            {
                if (a == top) continue;
                if (a.State == ActivityState.Resumed) a.PerformPause();
                if (a.State == ActivityState.Paused || a.State == ActivityState.Started) a.PerformStop();
                if (a.IsFinishing) Destroy(a);
            }
        }

        private static void Destroy(Activity activity)
        {
            if (activity.State == ActivityState.Destroyed) { Stack.Remove(activity); return; }
            try
            {
                if (activity.State == ActivityState.Resumed) activity.PerformPause();
                if (activity.State == ActivityState.Paused || activity.State == ActivityState.Started) activity.PerformStop();
                activity.PerformDestroy();
            }
            finally
            {
                Stack.Remove(activity);
            }
        }

        public static void Finish(Activity activity)
        {
            if (activity.IsFinishing || activity.State == ActivityState.Destroyed) return;
            activity.IsFinishing = true;
            if (activity.State == ActivityState.Initialized) return;
            Post(() => CompleteFinish(activity));
        }

        private static void CompleteFinish(Activity activity)
        {
            if (activity.State == ActivityState.Destroyed || !Stack.Contains(activity)) return;
            var wasVisible = activity.State == ActivityState.Resumed || activity.State == ActivityState.Paused || activity.State == ActivityState.Started;
            if (activity.State == ActivityState.Resumed) activity.PerformPause();
            var next = Top;
            if (wasVisible && next != null && !InBackground && Externals.Count == 0)
            {
                if (next.State == ActivityState.Stopped)
                {
                    next.PerformRestart();
                    next.PerformStart();
                }
                if (activity.RequestCode >= 0) DeliverResult(activity.ResultTo, activity.ResultWho, activity.RequestCode, activity.ResultCode, activity.ResultData);
                if (next.State != ActivityState.Resumed)
                {
                    next.PerformResume();
                    Post(() => BuildOptionsMenu(next));
                }
            }
            else if (activity.RequestCode >= 0)
            {
                DeliverResult(activity.ResultTo, activity.ResultWho, activity.RequestCode, activity.ResultCode, activity.ResultData);
            }
            Destroy(activity);
        }

        public static void FinishAffinity(Activity activity)
        {
            // Every activity in the stack is finished, including any above this one. Android
            // finishes only this activity and those below it with the same affinity in the current
            // task.
            foreach (var a in Stack.ToList()) Finish(a);
        }

        public static void MoveTaskToBack()
        {
            Post(() =>
            {
                if (InBackground) return;
                InBackground = true;
                foreach (var a in Stack.ToList())
                {
                    if (a.State == ActivityState.Resumed) a.PerformPause();
                    if (a.State == ActivityState.Paused || a.State == ActivityState.Started) a.PerformStop();
                }
            });
        }

        /// <summary>The app comes back to the front (its icon is tapped while it runs in the background).</summary>
        public static bool BringToFront()
        {
            var top = Top;
            if (top == null) return false;
            InBackground = false;
            foreach (var e in Externals) e.IsOpen = false;
            Externals.Clear();
            ResumeTop();
            return true;
        }

        /// <summary>
        /// This only logs a warning, and the activity is neither destroyed nor re-created. Android
        /// runs it through onDestroy and builds a new instance from its saved state.
        /// </summary>
        public static void Recreate(Activity activity)
        {
            Emulator.Log("ActivityManager", "W recreate() is not supported by the stand-in; " + activity.GetType().Name + " stays as it is");
        }

        internal static void BuildOptionsMenu(Activity activity)
        {
            if (activity.State == ActivityState.Destroyed || activity.IsFinishing) return;
            var menu = new MenuImpl();
            var show = activity.CreateMenu(menu);
            activity.OptionsMenu = show ? menu : new MenuImpl();
        }

        /// <summary>A menu item of the top activity is selected (the device's "menu" command).</summary>
        public static bool SelectMenuItem(Activity activity, IMenuItem item)
        {
            if (activity == null || item == null) return false;
            return activity.PerformOptionsItemSelected(item);
        }

        internal static void Reset()
        {
            Stack.Clear();
            Externals.Clear();
            lock (AllIntents) AllIntents.Clear();
            InBackground = false;
        }
    }
}
