// Stand-in for AndroidX.Fragment.App of Xamarin.AndroidX: Fragment, FragmentActivity, FragmentManager, FragmentTransaction, FragmentPagerAdapter.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Emulation;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object, IFragmentImpl
    {
        private bool _hasOptionsMenu;
        private bool _menuVisible = true;

        public Fragment() { }
        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) { }

        public FragmentActivity Activity { get; private set; }
        public Context Context => Activity;
        public Resources Resources => Activity?.Resources ?? Android.Content.Res.Resources.System;
        public View View { get; private set; }
        public string Tag => ((IFragmentImpl)this).FragmentTag;
        public int Id => ((IFragmentImpl)this).ContainerId;
        public Bundle Arguments { get; set; }
        public bool RetainInstance { get; set; }
        public bool IsAdded => ((IFragmentImpl)this).IsAddedFlag;
        public bool IsHidden => ((IFragmentImpl)this).IsHiddenFlag;
        public bool IsDetached => ((IFragmentImpl)this).IsDetachedFlag;
        public bool IsResumed => ((IFragmentImpl)this).State == FragmentState.Resumed;
        public bool IsVisible => IsAdded && !IsHidden && View != null && View.Visibility == ViewStates.Visible;
        public bool IsMenuVisible => _menuVisible;
        public bool UserVisibleHint { get; set; } = true;

        /// <summary>The fragment manager this fragment is added to.</summary>
        public FragmentManager FragmentManager => Activity?.SupportFragmentManager;
        public FragmentManager ParentFragmentManager => FragmentManager;

        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to an activity.");
        public Context RequireContext() => RequireActivity();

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

        public static Fragment Instantiate(Context context, string fname) => Instantiate(context, fname, null);

        public static Fragment Instantiate(Context context, string fname, Bundle args)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fname, false)).FirstOrDefault(t => t != null);
            if (type == null) throw new Java.Lang.RuntimeException("Unable to instantiate fragment " + fname + ": make sure class name exists");
            var fragment = (Fragment)Activator.CreateInstance(type);
            fragment.Arguments = args;
            return fragment;
        }

        public virtual void OnAttach(Context context) { if (context is Android.App.Activity activity) OnAttach(activity); }
        public virtual void OnAttach(Android.App.Activity activity) { }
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
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) => OnActivityResult(requestCode, (Result)resultCode, data);
        public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }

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
        void IFragmentImpl.PerformAttach(Android.App.Activity activity) { Activity = activity as FragmentActivity; OnAttach((Context)activity); }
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

        internal void DeliverActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, (int)resultCode, data);

        public override string ToString() => GetType().Name + (Tag != null ? "{" + Tag + "}" : "");
    }

    /// <summary>An activity that hosts AndroidX fragments (SupportFragmentManager).</summary>
    public class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity()
        {
            SupportFragmentManager = new FragmentManager(this);
        }

        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        public FragmentManager SupportFragmentManager { get; }

        public virtual void OnAttachFragment(Fragment fragment) { }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager(Android.App.Activity host) { Core = new FragmentManagerCore(host); }

        internal FragmentManagerCore Core { get; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(Core);
        public bool ExecutePendingTransactions() { Core.ExecutePendingTransactions(); return true; }
        public void PopBackStack() => Core.PopBackStack();
        public bool PopBackStackImmediate() => Core.PopBackStackImmediate();
        public int BackStackEntryCount => Core.BackStackEntryCount;
        public Fragment FindFragmentById(int id) => Core.FindById(id) as Fragment;
        public Fragment FindFragmentByTag(string tag) => Core.FindByTag(tag) as Fragment;
        public IList<Fragment> Fragments => Core.Added.OfType<Fragment>().ToList();
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManagerCore _core;
        private readonly FragmentTransactionRecord _record = new FragmentTransactionRecord();

        internal FragmentTransaction(FragmentManagerCore core) { _core = core; }

        private FragmentTransaction Op(FragmentOpKind kind, Fragment fragment, int containerId = 0, string tag = null)
        {
            _record.Ops.Add(new FragmentOp { Kind = kind, Fragment = fragment, ContainerId = containerId, Tag = tag });
            return this;
        }

        public FragmentTransaction Add(Fragment fragment, string tag) => Op(FragmentOpKind.Add, fragment, 0, tag);
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Op(FragmentOpKind.Add, fragment, containerViewId);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op(FragmentOpKind.Add, fragment, containerViewId, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op(FragmentOpKind.Replace, fragment, containerViewId);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Op(FragmentOpKind.Replace, fragment, containerViewId, tag);
        public FragmentTransaction Remove(Fragment fragment) => Op(FragmentOpKind.Remove, fragment);
        public FragmentTransaction Show(Fragment fragment) => Op(FragmentOpKind.Show, fragment);
        public FragmentTransaction Hide(Fragment fragment) => Op(FragmentOpKind.Hide, fragment);
        public FragmentTransaction Attach(Fragment fragment) => Op(FragmentOpKind.Attach, fragment);
        public FragmentTransaction Detach(Fragment fragment) => Op(FragmentOpKind.Detach, fragment);
        public FragmentTransaction AddToBackStack(string name) { _record.AddToBackStack = true; _record.Name = name; return this; }
        public FragmentTransaction SetTransition(int transit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

        public int Commit() { _core.Commit(_record, false); return 0; }
        public int CommitAllowingStateLoss() => Commit();
        public void CommitNow() => _core.Commit(_record, true);
        public void CommitNowAllowingStateLoss() => CommitNow();
    }

    /// <summary>
    /// Pages that are fragments: InstantiateItem adds the fragment for a position to the pager
    /// (its container) and FinishUpdate commits at once; only the current page's menu shows.
    /// </summary>
    public abstract class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        public const int BehaviorSetUserVisibleHint = 0;
        public const int BehaviorResumeOnlyCurrentFragment = 1;

        private readonly FragmentManager _manager;
        private FragmentTransaction _current;
        private Fragment _primary;

        protected FragmentPagerAdapter(FragmentManager fm) { _manager = fm; }
        protected FragmentPagerAdapter(FragmentManager fm, int behavior) { _manager = fm; }
        protected FragmentPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) { }

        public abstract Fragment GetItem(int position);

        public virtual long GetItemId(int position) => position;

        private static string MakeName(int viewId, long id) => "android:switcher:" + viewId + ":" + id;

        public override void StartUpdate(ViewGroup container)
        {
            if (container.Id == 0 || container.Id == -1)
                throw new Java.Lang.IllegalStateException("ViewPager with adapter " + this + " requires a view id");
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (_current == null) _current = _manager.BeginTransaction();
            var itemId = GetItemId(position);
            var name = MakeName(container.Id, itemId);
            var fragment = _manager.FindFragmentByTag(name);
            if (fragment != null && !fragment.IsAdded)
            {
                _current.Attach(fragment);
            }
            else if (fragment == null)
            {
                fragment = GetItem(position);
                _current.Add(container.Id, fragment, name);
            }
            if (fragment != _primary)
            {
                fragment.SetMenuVisibility(false);
                fragment.UserVisibleHint = false;
            }
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            if (_current == null) _current = _manager.BeginTransaction();
            _current.Detach((Fragment)@object);
        }

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = @object as Fragment;
            if (fragment == _primary) return;
            if (_primary != null)
            {
                _primary.SetMenuVisibility(false);
                _primary.UserVisibleHint = false;
            }
            if (fragment != null)
            {
                fragment.SetMenuVisibility(true);
                fragment.UserVisibleHint = true;
            }
            _primary = fragment;
        }

        public override void FinishUpdate(ViewGroup container)
        {
            if (_current == null) return;
            var transaction = _current;
            _current = null;
            transaction.CommitNowAllowingStateLoss();
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }

    public abstract class FragmentStatePagerAdapter : FragmentPagerAdapter
    {
        protected FragmentStatePagerAdapter(FragmentManager fm) : base(fm) { }
        protected FragmentStatePagerAdapter(FragmentManager fm, int behavior) : base(fm, behavior) { }
    }

    public class DialogFragment : Fragment, IDialogInterfaceOnDismissListener
    {
        private bool _dismissed;

        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
        public bool ShowsDialog { get; set; } = true;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public void Show(FragmentManager manager, string tag)
        {
            _dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public void Dismiss()
        {
            if (_dismissed) return;
            _dismissed = true;
            Dialog?.Dismiss();
            if (IsAdded) FragmentManager?.BeginTransaction().Remove(this).CommitAllowingStateLoss();
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (!ShowsDialog) return;
            Dialog = OnCreateDialog(savedInstanceState);
            if (Dialog == null) return;
            Dialog.SetCancelable(Cancelable);
            Dialog.SetOnDismissListener(this);
        }

        public override void OnStart()
        {
            base.OnStart();
            Dialog?.Show();
        }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (_dismissed) return;
            _dismissed = true;
            if (IsAdded) FragmentManager?.BeginTransaction().Remove(this).CommitAllowingStateLoss();
        }
    }
}
