/*
 * MvvmCross fragment showing the fragment_detail layout bound to its view model; RetainInstance
 * keeps the same instance across configuration changes such as rotation.
 */
using Android.OS;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace BRIRENEX.Mobile.UI.Droid.Views.Frags
{
    public class DetailFragment : MvvmCross.Droid.Support.V4.MvxFragment
    {
        public DetailFragment()
        {
            RetainInstance = true;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            // Inflates with a null parent so the view is returned unattached and the fragment
            // manager inserts it.
            return this.BindingInflate(Resource.Layout.fragment_detail, null);
        }
    }
}
