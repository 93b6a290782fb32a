/*
 * Extends the MvvmCross list adapter so that each row view it binds is animated on display, using
 * the activity for inflation and for loading animations.
 */
using Android.App;
using Android.Views;
using Android.Views.Animations;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;


namespace BRIRENEX.Mobile.UI.Droid.Adapters
{
    public class MyCustomAdapter : MvxAdapter
    {
        /// <summary>
        /// Kept from construction for its layout inflater and as the context for loading
        /// animations.
        /// </summary>
        private readonly Activity _activity;
        public MyCustomAdapter(Activity activity, IMvxAndroidBindingContext bindingContext) : base(activity, bindingContext)
        {
            _activity = activity;
        }
        /// <summary>
        /// Plays a 500 ms fade-in on every row the base adapter gives each time it is shown,
        /// including recycled rows.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = base.GetView(position, convertView, parent);
            Animation animation = null;

            if (convertView == null)
            {
                convertView = _activity.LayoutInflater.Inflate(Resource.Layout.row_factoryactions, null);
            }
            // A new animation is loaded on each call, and the duration set next overrides the one
            // defined in the resource.
            animation = AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_in);
            animation.Duration = 500;
            view.StartAnimation(animation);
            animation = null;
            return view;
        }
    }
}
