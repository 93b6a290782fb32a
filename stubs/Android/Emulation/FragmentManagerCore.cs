// Stand-in for the fragment manager machinery shared by android.app and AndroidX fragments: their common base, transactions, back stack and fragment life cycle.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Emulation
{
    internal enum FragmentState
    {
        Initializing = 0,
        Created = 1,
        ActivityCreated = 2,
        Started = 3,
        Resumed = 4,
    }

    /// <summary>What the shared fragment manager needs of a fragment (platform or AndroidX).</summary>
    internal interface IFragmentImpl
    {
        FragmentManagerCore Manager { get; set; }
        FragmentState State { get; set; }
        int ContainerId { get; set; }
        string FragmentTag { get; set; }
        bool IsAddedFlag { get; set; }
        bool IsHiddenFlag { get; set; }
        bool IsDetachedFlag { get; set; }
        bool FromLayout { get; set; }
        View ViewInstance { get; }
        bool HasMenu { get; }
        bool MenuVisible { get; }
        void PerformAttach(Activity activity);
        void PerformCreate(Bundle savedInstanceState);
        View PerformCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState);
        void PerformViewCreated(View view, Bundle savedInstanceState);
        void PerformActivityCreated(Bundle savedInstanceState);
        void PerformStart();
        void PerformResume();
        void PerformPause();
        void PerformStop();
        void PerformDestroyView();
        void PerformDestroy();
        void PerformDetach();
        void PerformHiddenChanged(bool hidden);
        void PerformCreateOptionsMenu(IMenu menu, MenuInflater inflater);
        void PerformPrepareOptionsMenu(IMenu menu);
        bool PerformOptionsItemSelected(IMenuItem item);
    }

    /// <summary>
    /// What the platform and the AndroidX Fragment share: their state, options menu, resources and
    /// the life-cycle callbacks that the fragment manager drives.
    /// </summary>
    public abstract class FragmentBase<TActivity> : Java.Lang.Object, IFragmentImpl where TActivity : Activity
    {
        private bool _hasOptionsMenu;
        private bool _menuVisible = true;

        private protected FragmentBase() { }

        public TActivity Activity { get; private set; }
        public Context Context => Activity;
        /// <summary>
        /// An unattached fragment gets the system resources here, where the platform Fragment
        /// throws IllegalStateException when it is not attached to an activity.
        /// </summary>
        public Resources Resources => Activity?.Resources ?? Resources.System;
        public View View { get; private set; }
        public string Tag => ((IFragmentImpl)this).FragmentTag;
        public int Id => ((IFragmentImpl)this).ContainerId;
        public Bundle Arguments { get; set; }
        /// <summary>
        /// The value is only stored in this stub, so a retained fragment is destroyed and
        /// re-created with its activity, unlike Android, which keeps such an instance across
        /// configuration changes.
        /// </summary>
        public bool RetainInstance { get; set; }
        public bool IsAdded => ((IFragmentImpl)this).IsAddedFlag;
        public bool IsHidden => ((IFragmentImpl)this).IsHiddenFlag;
        public bool IsVisible => IsAdded && !IsHidden && View != null && View.Visibility == ViewStates.Visible;
        public bool IsResumed => ((IFragmentImpl)this).State == FragmentState.Resumed;
        public bool UserVisibleHint { get; set; } = true;

        public bool HasOptionsMenu
        {
            get => _hasOptionsMenu;
            set { if (_hasOptionsMenu != value) { _hasOptionsMenu = value; if (IsAdded && !IsHidden) Activity?.InvalidateOptionsMenu(); } }
        }

        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;

        public virtual void SetMenuVisibility(bool menuVisible)
        {
            if (_menuVisible == menuVisible) return;
            _menuVisible = menuVisible;
            if (HasOptionsMenu && IsAdded && !IsHidden) Activity?.InvalidateOptionsMenu();
        }

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public void StartActivity(Intent intent) => ActivityManager.StartActivity(intent, Activity, -1, null);
        public void StartActivityForResult(Intent intent, int requestCode) => ActivityManager.StartActivity(intent, Activity, requestCode, this);

        public virtual void OnAttach(Context context) { if (context is Activity activity) OnAttach(activity); }
        public virtual void OnAttach(Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual void OnPrepareOptionsMenu(IMenu menu) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }

        internal virtual void DeliverActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        // ------------------------------------------------------------- IFragmentImpl
        FragmentManagerCore IFragmentImpl.Manager { get; set; }
        FragmentState IFragmentImpl.State { get; set; }
        int IFragmentImpl.ContainerId { get; set; }
        string IFragmentImpl.FragmentTag { get; set; }
        bool IFragmentImpl.IsAddedFlag { get; set; }
        bool IFragmentImpl.IsHiddenFlag { get; set; }
        bool IFragmentImpl.IsDetachedFlag { get; set; }
        bool IFragmentImpl.FromLayout { get; set; }
        View IFragmentImpl.ViewInstance => View;
        bool IFragmentImpl.HasMenu => HasOptionsMenu;
        bool IFragmentImpl.MenuVisible => _menuVisible;
        void IFragmentImpl.PerformAttach(Activity activity) { Activity = activity as TActivity; OnAttach((Context)activity); }
        void IFragmentImpl.PerformCreate(Bundle b) => OnCreate(b);
        View IFragmentImpl.PerformCreateView(LayoutInflater inflater, ViewGroup container, Bundle b) { View = OnCreateView(inflater, container, b); return View; }
        void IFragmentImpl.PerformViewCreated(View view, Bundle b) => OnViewCreated(view, b);
        void IFragmentImpl.PerformActivityCreated(Bundle b) => OnActivityCreated(b);
        void IFragmentImpl.PerformStart() => OnStart();
        void IFragmentImpl.PerformResume() => OnResume();
        void IFragmentImpl.PerformPause() => OnPause();
        void IFragmentImpl.PerformStop() => OnStop();
        void IFragmentImpl.PerformDestroyView() { OnDestroyView(); View = null; }
        void IFragmentImpl.PerformDestroy() => OnDestroy();
        void IFragmentImpl.PerformDetach() { OnDetach(); Activity = null; }
        void IFragmentImpl.PerformHiddenChanged(bool hidden) => OnHiddenChanged(hidden);
        void IFragmentImpl.PerformCreateOptionsMenu(IMenu menu, MenuInflater inflater) => OnCreateOptionsMenu(menu, inflater);
        void IFragmentImpl.PerformPrepareOptionsMenu(IMenu menu) => OnPrepareOptionsMenu(menu);
        bool IFragmentImpl.PerformOptionsItemSelected(IMenuItem item) => OnOptionsItemSelected(item);
    }

    internal enum FragmentOpKind
    {
        Add,
        Replace,
        Remove,
        Show,
        Hide,
        Attach,
        Detach,
    }

    internal sealed class FragmentOp
    {
        public FragmentOpKind Kind;
        public IFragmentImpl Fragment;
        public int ContainerId;
        public string Tag;
        public List<IFragmentImpl> Removed = new List<IFragmentImpl>();
    }

    internal sealed class FragmentTransactionRecord
    {
        public readonly List<FragmentOp> Ops = new List<FragmentOp>();
        public bool AddToBackStack;
        public string Name;
        public bool Committed;
    }

    /// <summary>The FragmentTransaction of the platform and of AndroidX: each call records an op that the core runs on commit.</summary>
    public abstract class FragmentTransactionBase<TTransaction, TFragment> : Java.Lang.Object where TTransaction : FragmentTransactionBase<TTransaction, TFragment>
    {
        private readonly FragmentManagerCore _core;
        private readonly FragmentTransactionRecord _record = new FragmentTransactionRecord();

        private protected FragmentTransactionBase(FragmentManagerCore core) { _core = core; }

        private TTransaction Op(FragmentOpKind kind, TFragment fragment, int containerId = 0, string tag = null)
        {
            _record.Ops.Add(new FragmentOp { Kind = kind, Fragment = (IFragmentImpl)fragment, ContainerId = containerId, Tag = tag });
            return (TTransaction)this;
        }

        public TTransaction Add(TFragment fragment, string tag) => Op(FragmentOpKind.Add, fragment, 0, tag);
        public TTransaction Add(int containerViewId, TFragment fragment) => Op(FragmentOpKind.Add, fragment, containerViewId);
        public TTransaction Add(int containerViewId, TFragment fragment, string tag) => Op(FragmentOpKind.Add, fragment, containerViewId, tag);
        /// <summary>
        /// A zero container id is accepted here, where Android's replace throws
        /// IllegalArgumentException.
        /// </summary>
        public TTransaction Replace(int containerViewId, TFragment fragment) => Op(FragmentOpKind.Replace, fragment, containerViewId);
        public TTransaction Replace(int containerViewId, TFragment fragment, string tag) => Op(FragmentOpKind.Replace, fragment, containerViewId, tag);
        public TTransaction Remove(TFragment fragment) => Op(FragmentOpKind.Remove, fragment);
        public TTransaction Show(TFragment fragment) => Op(FragmentOpKind.Show, fragment);
        public TTransaction Hide(TFragment fragment) => Op(FragmentOpKind.Hide, fragment);
        public TTransaction Attach(TFragment fragment) => Op(FragmentOpKind.Attach, fragment);
        public TTransaction Detach(TFragment fragment) => Op(FragmentOpKind.Detach, fragment);
        public TTransaction AddToBackStack(string name) { _record.AddToBackStack = true; _record.Name = name; return (TTransaction)this; }
        /// <summary>
        /// The transition is ignored and no animation runs in this stub, unlike Android, which
        /// applies it when the transaction executes.
        /// </summary>
        public TTransaction SetTransition(int transit) => (TTransaction)this;
        /// <summary>
        /// Both animation resources are ignored in this stub, unlike Android, which plays them on
        /// the entering and exiting views.
        /// </summary>
        public TTransaction SetCustomAnimations(int enter, int exit) => (TTransaction)this;

        /// <summary>
        /// This always returns 0. Android returns the back stack entry's identifier when
        /// AddToBackStack was called, and a negative number otherwise. Committing after the
        /// activity has saved its state does not throw here either, so the two commit variants
        /// behave alike.
        /// </summary>
        public int Commit() { _core.Commit(_record, false); return 0; }
        public int CommitAllowingStateLoss() => Commit();
        public void CommitNow() => _core.Commit(_record, true);
        public void CommitNowAllowingStateLoss() => CommitNow();
    }

    /// <summary>
    /// Fragments of one activity: runs transactions (posted on commit, executed at the latest when the
    /// activity starts), keeps the back stack, moves fragments through their life cycle with the
    /// activity's, creates their views into their containers, and takes part in the options menu.
    /// </summary>
    internal sealed class FragmentManagerCore : IFragmentHost
    {
        private readonly List<IFragmentImpl> _added = new List<IFragmentImpl>();
        private readonly List<IFragmentImpl> _active = new List<IFragmentImpl>();
        private readonly List<FragmentTransactionRecord> _pending = new List<FragmentTransactionRecord>();
        private readonly List<FragmentTransactionRecord> _backStack = new List<FragmentTransactionRecord>();
        private bool _executePosted;
        private bool _executing;

        public FragmentManagerCore(Activity host)
        {
            Host = host;
            host.FragmentHosts.Add(this);
        }

        public Activity Host { get; }

        public IReadOnlyList<IFragmentImpl> Added => _added.ToList();

        public int BackStackEntryCount => _backStack.Count;

        private FragmentState HostLevel => LevelFor(Host.State);

        /// <summary>The state the fragments of an activity in the given state move to.</summary>
        private static FragmentState LevelFor(ActivityState state)
        {
            switch (state)
            {
                case ActivityState.Created: return FragmentState.Created;
                case ActivityState.Started: return FragmentState.Started;
                case ActivityState.Resumed: return FragmentState.Resumed;
                case ActivityState.Paused: return FragmentState.Started;
                case ActivityState.Stopped: return FragmentState.ActivityCreated;
                default: return FragmentState.Initializing;
            }
        }

        public void Commit(FragmentTransactionRecord record, bool now)
        {
            if (record.Committed) throw new Java.Lang.IllegalStateException("commit already called");
            record.Committed = true;
            if (now)
            {
                Execute(record);
                return;
            }
            _pending.Add(record);
            if (_executePosted) return;
            _executePosted = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                _executePosted = false;
                ExecutePendingTransactions();
            });
        }

        /// <summary>
        /// Nothing is returned here, unlike Android's executePendingTransactions, which returns
        /// whether any transaction was run.
        /// </summary>
        public void ExecutePendingTransactions()
        {
            if (_executing) return;
            while (_pending.Count > 0)
            {
                var record = _pending[0];
                _pending.RemoveAt(0);
                Execute(record);
            }
        }

        private void Execute(FragmentTransactionRecord record)
        {
            if (Host.State == ActivityState.Destroyed) return;
            _executing = true;
            try
            {
                foreach (var op in record.Ops)
                {
                    var f = op.Fragment;
                    switch (op.Kind)
                    {
                        case FragmentOpKind.Add:
                            f.ContainerId = op.ContainerId;
                            if (op.Tag != null) f.FragmentTag = op.Tag;
                            AddFragment(f);
                            break;
                        case FragmentOpKind.Replace:
                            f.ContainerId = op.ContainerId;
                            if (op.Tag != null) f.FragmentTag = op.Tag;
                            foreach (var old in _added.Where(a => a.ContainerId == op.ContainerId && a != f).ToList())
                            {
                                op.Removed.Add(old);
                                RemoveFragment(old, record.AddToBackStack);
                            }
                            if (!_added.Contains(f)) AddFragment(f);
                            break;
                        case FragmentOpKind.Remove:
                            RemoveFragment(f, record.AddToBackStack);
                            break;
                        case FragmentOpKind.Hide:
                            SetHidden(f, true);
                            break;
                        case FragmentOpKind.Show:
                            SetHidden(f, false);
                            break;
                        case FragmentOpKind.Detach:
                            f.IsDetachedFlag = true;
                            if (_added.Remove(f)) MoveToState(f, FragmentState.Created);
                            break;
                        case FragmentOpKind.Attach:
                            f.IsDetachedFlag = false;
                            if (!_added.Contains(f)) { _added.Add(f); f.IsAddedFlag = true; }
                            MoveToState(f, HostLevel);
                            break;
                    }
                }
                if (record.AddToBackStack) _backStack.Add(record);
                Host.InvalidateOptionsMenu();
            }
            finally
            {
                _executing = false;
            }
        }

        private void AddFragment(IFragmentImpl f)
        {
            if (_added.Contains(f)) throw new Java.Lang.IllegalStateException("Fragment already added: " + f);
            f.Manager = this;
            _added.Add(f);
            if (!_active.Contains(f)) _active.Add(f);
            f.IsAddedFlag = true;
            f.IsDetachedFlag = false;
            MoveToState(f, HostLevel);
        }

        private void RemoveFragment(IFragmentImpl f, bool keepForBackStack)
        {
            _added.Remove(f);
            f.IsAddedFlag = false;
            MoveToState(f, keepForBackStack ? FragmentState.Created : FragmentState.Initializing);
            if (!keepForBackStack) _active.Remove(f);
        }

        private void SetHidden(IFragmentImpl f, bool hidden)
        {
            if (f.IsHiddenFlag == hidden) return;
            f.IsHiddenFlag = hidden;
            if (f.ViewInstance != null) f.ViewInstance.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            f.PerformHiddenChanged(hidden);
        }

        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            if (_backStack.Count == 0) return false;
            var record = _backStack[_backStack.Count - 1];
            _backStack.RemoveAt(_backStack.Count - 1);
            for (var i = record.Ops.Count - 1; i >= 0; i--)
            {
                var op = record.Ops[i];
                // Attach and Detach ops have no case here, so popping the back stack leaves them
                // in effect, unlike Android, which reverses every op of the popped transaction.
                switch (op.Kind)
                {
                    case FragmentOpKind.Add:
                        RemoveFragment(op.Fragment, false);
                        break;
                    case FragmentOpKind.Replace:
                        RemoveFragment(op.Fragment, false);
                        foreach (var old in op.Removed) { old.ContainerId = op.ContainerId; AddFragment(old); }
                        break;
                    case FragmentOpKind.Remove:
                        AddFragment(op.Fragment);
                        break;
                    case FragmentOpKind.Hide:
                        SetHidden(op.Fragment, false);
                        break;
                    case FragmentOpKind.Show:
                        SetHidden(op.Fragment, true);
                        break;
                }
            }
            Host.InvalidateOptionsMenu();
            return true;
        }

        public void PopBackStack()
        {
            new Handler(Looper.MainLooper).Post(() => PopBackStackImmediate());
        }

        public IFragmentImpl FindById(int id) =>
            _added.LastOrDefault(f => f.ContainerId == id || (f.ViewInstance != null && f.ViewInstance.Id == id)) ??
            _active.LastOrDefault(f => f.ContainerId == id);

        public IFragmentImpl FindByTag(string tag) =>
            tag == null ? null : _added.LastOrDefault(f => f.FragmentTag == tag) ?? _active.LastOrDefault(f => f.FragmentTag == tag);

        /// <summary>Adds a fragment made from a &lt;fragment&gt; layout element right away; returns its view.</summary>
        public View AddFromLayout(IFragmentImpl f, int id, string tag, ViewGroup parent)
        {
            f.FromLayout = true;
            f.ContainerId = id;
            f.FragmentTag = tag;
            f.Manager = this;
            _added.Add(f);
            _active.Add(f);
            f.IsAddedFlag = true;
            // Fragments inflated from a layout get no OnInflate call with the element's attributes
            // in this stub, unlike Android.
            f.PerformAttach(Host);
            f.PerformCreate(null);
            f.State = FragmentState.Created;
            var view = f.PerformCreateView(Host.LayoutInflater, parent, null);
            if (view == null) throw new Java.Lang.IllegalStateException("Fragment " + f + " did not create a view.");
            view.Id = id;
            f.PerformViewCreated(view, null);
            f.PerformActivityCreated(null);
            f.State = FragmentState.ActivityCreated;
            new Handler(Looper.MainLooper).Post(() => { if (_added.Contains(f)) MoveToState(f, HostLevel); });
            return view;
        }

        public void MoveToState(IFragmentImpl f, FragmentState target)
        {
            if (f.IsDetachedFlag && target > FragmentState.Created) target = FragmentState.Created;
            while (f.State < target)
            {
                switch (f.State)
                {
                    case FragmentState.Initializing:
                        f.PerformAttach(Host);
                        // Every life-cycle step gets a null bundle, and OnSaveInstanceState is
                        // never called by this manager, so no fragment state is saved or restored,
                        // unlike Android when an activity is re-created.
                        f.PerformCreate(null);
                        f.State = FragmentState.Created;
                        break;
                    case FragmentState.Created:
                        CreateView(f);
                        f.State = FragmentState.ActivityCreated;
                        break;
                    case FragmentState.ActivityCreated:
                        f.PerformStart();
                        f.State = FragmentState.Started;
                        break;
                    case FragmentState.Started:
                        f.PerformResume();
                        f.State = FragmentState.Resumed;
                        break;
                }
            }
            while (f.State > target)
            {
                switch (f.State)
                {
                    case FragmentState.Resumed:
                        f.PerformPause();
                        f.State = FragmentState.Started;
                        break;
                    case FragmentState.Started:
                        f.PerformStop();
                        f.State = FragmentState.ActivityCreated;
                        break;
                    case FragmentState.ActivityCreated:
                        var view = f.ViewInstance;
                        f.PerformDestroyView();
                        view?.ParentGroup?.RemoveView(view);
                        f.State = FragmentState.Created;
                        break;
                    case FragmentState.Created:
                        f.PerformDestroy();
                        f.PerformDetach();
                        f.State = FragmentState.Initializing;
                        break;
                }
            }
        }

        private void CreateView(IFragmentImpl f)
        {
            if (f.FromLayout && f.ViewInstance != null) { f.PerformActivityCreated(null); return; }
            ViewGroup container = null;
            if (f.ContainerId != 0)
            {
                container = Host.FindViewById(f.ContainerId) as ViewGroup;
                if (container == null)
                    throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + f.ContainerId.ToString("x") + " (" + (ResourceTable.GetName(f.ContainerId) ?? "unknown") + ") for fragment " + f);
            }
            var view = f.PerformCreateView(Host.LayoutInflater, container, null);
            if (view != null)
            {
                if (container != null)
                {
                    view.ParentGroup?.RemoveView(view);
                    container.AddView(view);
                }
                if (f.IsHiddenFlag) view.Visibility = ViewStates.Gone;
                f.PerformViewCreated(view, null);
            }
            f.PerformActivityCreated(null);
        }

        // ------------------------------------------------------------- IFragmentHost

        public void DispatchState(ActivityState state)
        {
            if (state == ActivityState.Destroyed)
            {
                foreach (var f in _active.ToList()) MoveToState(f, FragmentState.Initializing);
                _added.Clear();
                _active.Clear();
                _pending.Clear();
                return;
            }
            foreach (var f in _added.ToList()) MoveToState(f, LevelFor(state));
        }

        private IEnumerable<IFragmentImpl> MenuFragments =>
            _added.Where(f => f.State >= FragmentState.Created && !f.IsHiddenFlag && f.HasMenu && f.MenuVisible).ToList();

        public bool CreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            var any = false;
            foreach (var f in MenuFragments) { f.PerformCreateOptionsMenu(menu, inflater); any = true; }
            return any;
        }

        public void PrepareOptionsMenu(IMenu menu)
        {
            foreach (var f in MenuFragments) f.PerformPrepareOptionsMenu(menu);
        }

        public bool OptionsItemSelected(IMenuItem item)
        {
            foreach (var f in MenuFragments)
                if (f.PerformOptionsItemSelected(item)) return true;
            return false;
        }
    }
}

namespace Java.Lang
{
    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }
}
