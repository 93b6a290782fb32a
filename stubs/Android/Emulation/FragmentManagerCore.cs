// Stand-in for the fragment manager machinery shared by android.app and AndroidX fragments: transactions, back stack and fragment life cycle.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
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

        private FragmentState HostLevel
        {
            get
            {
                switch (Host.State)
                {
                    case ActivityState.Created: return FragmentState.Created;
                    case ActivityState.Started: return FragmentState.Started;
                    case ActivityState.Resumed: return FragmentState.Resumed;
                    case ActivityState.Paused: return FragmentState.Started;
                    case ActivityState.Stopped: return FragmentState.ActivityCreated;
                    default: return FragmentState.Initializing;
                }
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
            FragmentState target;
            switch (state)
            {
                case ActivityState.Created: target = FragmentState.Created; break;
                case ActivityState.Started: target = FragmentState.Started; break;
                case ActivityState.Resumed: target = FragmentState.Resumed; break;
                case ActivityState.Paused: target = FragmentState.Started; break;
                case ActivityState.Stopped: target = FragmentState.ActivityCreated; break;
                default: target = FragmentState.Initializing; break;
            }
            if (state == ActivityState.Destroyed)
            {
                foreach (var f in _active.ToList()) MoveToState(f, FragmentState.Initializing);
                _added.Clear();
                _active.Clear();
                _pending.Clear();
                return;
            }
            foreach (var f in _added.ToList()) MoveToState(f, target);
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
