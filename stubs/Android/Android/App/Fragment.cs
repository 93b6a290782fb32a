// Stand-in for the platform fragments of Xamarin.Android (Android.App.Fragment, FragmentManager, FragmentTransaction, DialogFragment).
using System;
using Android.Content;
using Android.Content.Res;
using Android.Emulation;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Fragment : Java.Lang.Object, IFragmentImpl
    {
        private bool _hasOptionsMenu;
        private bool _menuVisible = true;

        public Fragment() { }
        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) { }

        public Activity Activity { get; private set; }
        public Context Context => Activity;
        public Resources Resources => Activity?.Resources ?? Resources.Instance;
        public View View { get; private set; }
        public string Tag => ((IFragmentImpl)this).FragmentTag;
        public int Id => ((IFragmentImpl)this).ContainerId;
        public Bundle Arguments { get; set; }
        public bool RetainInstance { get; set; }
        public bool IsAdded => ((IFragmentImpl)this).IsAddedFlag;
        public bool IsHidden => ((IFragmentImpl)this).IsHiddenFlag;
        public bool IsVisible => IsAdded && !IsHidden && View != null && View.Visibility == ViewStates.Visible;
        public bool IsResumed => ((IFragmentImpl)this).State == FragmentState.Resumed;
        public FragmentManager FragmentManager => Activity?.FragmentManager;
        public bool UserVisibleHint { get; set; } = true;

        public bool HasOptionsMenu
        {
            get => _hasOptionsMenu;
            set { if (_hasOptionsMenu != value) { _hasOptionsMenu = value; if (IsAdded && !IsHidden) Activity?.InvalidateOptionsMenu(); } }
        }

        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;

        public void SetMenuVisibility(bool menuVisible)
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
        void IFragmentImpl.PerformAttach(Activity activity) { Activity = activity; OnAttach((Context)activity); }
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

        internal void DeliverActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager(Activity host) { Core = new FragmentManagerCore(host); }

        internal FragmentManagerCore Core { get; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(Core);
        public bool ExecutePendingTransactions() { Core.ExecutePendingTransactions(); return true; }
        public void PopBackStack() => Core.PopBackStack();
        public bool PopBackStackImmediate() => Core.PopBackStackImmediate();
        public int BackStackEntryCount => Core.BackStackEntryCount;
        public Fragment FindFragmentById(int id) => Core.FindById(id) as Fragment;
        public Fragment FindFragmentByTag(string tag) => Core.FindByTag(tag) as Fragment;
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

        public int Commit() { _core.Commit(_record, false); return 0; }
        public int CommitAllowingStateLoss() => Commit();
        public void CommitNow() => _core.Commit(_record, true);
        public void CommitNowAllowingStateLoss() => CommitNow();
    }

    /// <summary>A fragment that shows a dialog (its OnCreateDialog) while it is added.</summary>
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

        public override void OnStop()
        {
            base.OnStop();
            Dialog?.Hide();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            Dialog?.DismissSilently();
        }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (_dismissed) return;
            _dismissed = true;
            if (IsAdded) FragmentManager?.BeginTransaction().Remove(this).CommitAllowingStateLoss();
        }
    }
}
