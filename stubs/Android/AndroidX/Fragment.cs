// Stand-in for AndroidX.Fragment.App of Xamarin.AndroidX: Fragment, FragmentActivity, FragmentManager, FragmentTransaction, FragmentPagerAdapter.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Emulation;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class Fragment : FragmentBase<FragmentActivity>
    {
        public Fragment() { }
        /// <summary>
        /// Ignores the handle and ownership, which the Xamarin binding passes to its base.
        /// </summary>
        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) { }

        public bool IsDetached => ((IFragmentImpl)this).IsDetachedFlag;
        public bool IsMenuVisible => ((IFragmentImpl)this).MenuVisible;

        /// <summary>The fragment manager this fragment is added to.</summary>
        public FragmentManager FragmentManager => Activity?.SupportFragmentManager;
        /// <summary>
        /// This is always the host activity's manager here, or null when the fragment is not
        /// attached. In AndroidX a nested fragment gets its parent's ChildFragmentManager, and an
        /// unattached one throws IllegalStateException.
        /// </summary>
        public FragmentManager ParentFragmentManager => FragmentManager;

        private FragmentManager _childFragmentManager;

        /// <summary>The manager of the fragments nested in this one; they follow the host activity's life cycle.</summary>
        public FragmentManager ChildFragmentManager => _childFragmentManager ??= new FragmentManager(Activity);

        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to an activity.");
        public Context RequireContext() => RequireActivity();

        public static Fragment Instantiate(Context context, string fname) => Instantiate(context, fname, null);

        public static Fragment Instantiate(Context context, string fname, Bundle args)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fname, false)).FirstOrDefault(t => t != null);
            if (type == null) throw new Java.Lang.RuntimeException("Unable to instantiate fragment " + fname + ": make sure class name exists");
            var fragment = (Fragment)Activator.CreateInstance(type);
            fragment.Arguments = args;
            return fragment;
        }

        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) => OnActivityResult(requestCode, (Result)resultCode, data);

        internal override void DeliverActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, (int)resultCode, data);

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

    public class FragmentTransaction : FragmentTransactionBase<FragmentTransaction, Fragment>
    {
        internal FragmentTransaction(FragmentManagerCore core) : base(core) { }

        /// <summary>
        /// All four animation ids are ignored here, while AndroidX applies them to the operations
        /// added after this call.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;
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
        /// <summary>
        /// The behavior is ignored: pages other than the primary one always get their menu and
        /// UserVisibleHint turned off. AndroidX with BehaviorResumeOnlyCurrentFragment caps their
        /// life cycle at started instead.
        /// </summary>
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

    /// <summary>
    /// Here it only inherits the attach-and-detach paging. The AndroidX class removes pages that
    /// leave the window and saves their state.
    /// </summary>
    public abstract class FragmentStatePagerAdapter : FragmentPagerAdapter
    {
        protected FragmentStatePagerAdapter(FragmentManager fm) : base(fm) { }
        protected FragmentStatePagerAdapter(FragmentManager fm, int behavior) : base(fm, behavior) { }
    }
}
