// Stand-in for the platform fragments of Xamarin.Android (Android.App.Fragment, FragmentManager, FragmentTransaction, DialogFragment).
using System;
using Android.Content;
using Android.Emulation;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public class Fragment : FragmentBase<Activity>
    {
        public Fragment() { }
        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) { }

        public FragmentManager FragmentManager => Activity?.FragmentManager;
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager(Activity host) { Core = new FragmentManagerCore(host); }

        internal FragmentManagerCore Core { get; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(Core);
        /// <summary>
        /// Always returns true here, while Android returns true only when pending transactions were
        /// actually executed.
        /// </summary>
        public bool ExecutePendingTransactions() { Core.ExecutePendingTransactions(); return true; }
        public void PopBackStack() => Core.PopBackStack();
        public bool PopBackStackImmediate() => Core.PopBackStackImmediate();
        public int BackStackEntryCount => Core.BackStackEntryCount;
        public Fragment FindFragmentById(int id) => Core.FindById(id) as Fragment;
        public Fragment FindFragmentByTag(string tag) => Core.FindByTag(tag) as Fragment;
    }

    public class FragmentTransaction : FragmentTransactionBase<FragmentTransaction, Fragment>
    {
        internal FragmentTransaction(FragmentManagerCore core) : base(core) { }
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
            // Commits with state loss allowed here; Android's Dismiss uses a plain commit and
            // keeps the state-loss commit for DismissAllowingStateLoss.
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
