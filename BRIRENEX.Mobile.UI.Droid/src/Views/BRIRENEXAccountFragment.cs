/*
 * Shows the signed-in user's name and tenant from the main view model, and passes the log-out
 * button to the hosting MainView activity. Only the second constructor sets the view model; with
 * the parameterless one, the text views keep their layout values.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.Support.V4;
using BRIRENEX.Mobile.Core.ViewModels;
using Android.App;

namespace BRIRENEX.Mobile.UI.Droid.Views
{
    public class BRIRENEXAccountFragment : MvxFragment
    {
        TextView name, tenant;
        public MainViewModel CurrentViewModel { get; set; }
        private Activity parentActivity;
        public BRIRENEXAccountFragment()
        {
            // RetainInstance keeps this instance when the activity is recreated, so a view model
            // set on it survives a configuration change.
            RetainInstance = true;
        }
        public BRIRENEXAccountFragment(MainViewModel viewModel)
        {
            CurrentViewModel = viewModel;
            RetainInstance = true;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view= inflater.Inflate(Resource.Layout.fragment_account, container, false);

            // The container's context is cast to Activity here and to MainView on click, so this
            // fragment must be placed inside a MainView.
            parentActivity = (Activity)container.Context;
            var LogOut = view.FindViewById<Button>(Resource.Id.btnLogOut);
            LogOut.Click += (s, o) =>
            {
                ((MainView)parentActivity).LogOut();
            };

            name = view.FindViewById<TextView>(Resource.Id.txtUserName);
            tenant = view.FindViewById<TextView>(Resource.Id.txtTenant);

            if (CurrentViewModel != null)
            {
                name.Text = CurrentViewModel.CurrentUserCredential.Username;
                tenant.Text = CurrentViewModel.CurrentUserCredential.Tenant;
            }



            return view;
        }
    }
}
