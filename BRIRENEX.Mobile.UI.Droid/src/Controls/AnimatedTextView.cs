/*
 * TextView whose AnimateText property swaps the text with a short cross-fade instead of changing
 * it at once; the other constructors pass straight to TextView.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Android.Views.Animations;

namespace BRIRENEX.Mobile.UI.Droid.Controls
{
    public class AnimatedTextView : TextView
    {
        /// <summary>
        /// Constructor the Xamarin runtime uses to wrap an existing Java object.
        /// </summary>
        protected AnimatedTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public AnimatedTextView(Context context) : base(context)
        {
        }

        public AnimatedTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AnimatedTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public string AnimateText
        {
            get => Text;

            set
            {
                var fadeOut = new AlphaAnimation(1, 0);
                fadeOut.Duration = 200;

                // The text changes only when the 200 ms fade-out ends, so reading AnimateText
                // during the fade still returns the old text.
                fadeOut.AnimationEnd += (sender, args) =>
                {
                    Text = value;
                    var fadeIn = new AlphaAnimation(0, 1);
                    fadeIn.Duration = 200;
                    StartAnimation(fadeIn);
                };

                StartAnimation(fadeOut);
            }
        }
    }
}
