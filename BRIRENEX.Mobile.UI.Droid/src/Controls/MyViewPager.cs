/*
 * ViewPager that ignores touch input while its swipeable flag is false, which a bool field is by
 * default.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;

namespace BRIRENEX.Mobile.UI.Droid.Controls
{
    public class MyViewPager : ViewPager
    {
        private bool swipeable;
        public MyViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Returning false without calling the base keeps the pager from taking over the
            // gesture, so child views still receive the touches.
            if (!swipeable)
            {
                return false;
            }
            return base.OnInterceptTouchEvent(ev);
        }
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!swipeable)
            {
                return false;
            }
            return base.OnTouchEvent(e);
        }
    }
}
