/*
 * MvvmCross target binding that turns an integer bound from the view model into a TextView text
 * color; only the values 1, 2 and 3 change the color.
 */
using System;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Target;
using Java.Util;
using MvvmCross.Binding;


namespace BRIRENEX.Mobile.UI.Droid.Bindings
{
    public class CustomTextBinding : MvxAndroidTargetBinding

    {
        private readonly TextView _TextView;
        public CustomTextBinding(TextView textView): base(textView)
        {
            _TextView = textView;
        }

        /// <summary>
        /// The value must be a boxed int; 1, 2 or 3 applies an opaque green, amber or red color,
        /// and any other number leaves the current color as it is.
        /// </summary>
        protected override void SetValueImpl(object target, object value)
        {
            switch ((int)value)
            {
                case 1:
                    _TextView.SetTextColor(Android.Graphics.Color.Argb(255, 93, 210, 85));
                    break;

                case 2:
                    _TextView.SetTextColor(Android.Graphics.Color.Argb(255, 255, 210, 0));
                    break;

                case 3:
                    _TextView.SetTextColor(Android.Graphics.Color.Argb(255, 208, 14, 13));
                    break;
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
        }

        public override Type TargetType
        {
            get { return typeof(int); }
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.TwoWay; }
        }


    }
}
