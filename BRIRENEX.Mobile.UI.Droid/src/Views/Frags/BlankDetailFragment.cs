/*
 * MvvmCross fragment that shows the fragment_blank_detail layout bound to its view model.
 */
using Android.OS;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace BRIRENEX.Mobile.UI.Droid.Views.Frags
{
    public class BlankDetailFragment : MvvmCross.Droid.Support.V4.MvxFragment
    {
        public BlankDetailFragment()
        {
            // Retaining the instance keeps this fragment object when the activity is recreated,
            // for example on rotation.
            RetainInstance = true;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            // A null parent returns the bound layout unattached; the fragment manager then adds it
            // to the container.
            return this.BindingInflate(Resource.Layout.fragment_blank_detail, null);
        }
    }
}
