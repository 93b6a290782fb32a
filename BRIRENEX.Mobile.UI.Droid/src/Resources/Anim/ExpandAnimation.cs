/*
 * Slides a LinearLayout child in or out by animating its bottom margin. The constructor fixes the
 * start and end margins and makes the view visible. Each frame then writes the interpolated margin
 * and requests layout.
 */
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace BRIRENEX.Mobile.UI.Droid.Resources.Anim
{
    public class ExpandAnimation: Animation
    {
        private readonly View mAnimatedView;
        private readonly LinearLayout.LayoutParams mViewLayoutParams;

        private readonly int mMarginStart;
        private readonly int mMarginEnd;
        private readonly bool mIsVisibleAfter;
        private bool mWasEndedAlready;

        public ExpandAnimation(Android.Views.View view, int duration)
        {
            Duration = duration;
            mAnimatedView = view;
            mViewLayoutParams = (LinearLayout.LayoutParams)view.LayoutParameters;
            mIsVisibleAfter = view.Visibility == ViewStates.Visible;
            mMarginStart = mViewLayoutParams.BottomMargin;
            // A zero margin means collapse, so a view of height 120 gets an end margin of -120; a
            // margin already at -120 expands back to 0.
            mMarginEnd = (mMarginStart == 0 ? (0 - view.Height) : 0);
            view.Visibility = ViewStates.Visible;
        }

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            // For example, with a start of 0 and an end of -120, halfway through gives -60.
            var newVal = mMarginStart + (int)((mMarginEnd - mMarginStart) * interpolatedTime);

            base.ApplyTransformation(interpolatedTime, t);

            if (!(interpolatedTime < 1f))
            {
                // Runs the final step only once: it sets the exact end margin and hides a view
                // that started out visible.
                if (!mWasEndedAlready)
                {
                    mViewLayoutParams.BottomMargin = mMarginEnd;
                    mAnimatedView.RequestLayout();
                    if (mIsVisibleAfter)
                    {
                        mAnimatedView.Visibility = ViewStates.Gone;
                    }

                    mWasEndedAlready = true;
                }
            }
            else
            {
                mViewLayoutParams.BottomMargin = newVal;
                mAnimatedView.RequestLayout();
            }
        }
    }
}
