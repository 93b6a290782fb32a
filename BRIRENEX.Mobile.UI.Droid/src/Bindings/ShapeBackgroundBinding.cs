/*
 * MvvmCross one-way binding that picks a capsule-shaped background drawable for a LinearLayout
 * from a bound due date, comparing that date with the current time in UTC; an unset date
 * alternates between two drawables through a counter in DroidConstants.
 */
using System;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Target;
using Java.Util;
using MvvmCross.Binding;
using BRIRENEX.Mobile.UI.Droid.Utilities;

namespace BRIRENEX.Mobile.UI.Droid.Bindings
{
    public class ShapeBackgroundBinding : MvxAndroidTargetBinding

    {
        private readonly LinearLayout _linearLayout;
        public ShapeBackgroundBinding(LinearLayout view) : base(view)
        {
            _linearLayout = view;
        }

        protected override void SetValueImpl(object target, object value)
        {            
            var dueDate = (DateTime)value;
            int days;
            TimeSpan time = dueDate.ToUniversalTime() - DateTime.Now.ToUniversalTime();
            // Ceiling rounds partial days up: 0.3 days left gives 1 and the red capsule, while 1.2
            // days gives 2 and the orange one.
            days = (int)Math.Ceiling(time.TotalDays);

            // This check comes first because default(DateTime) lies far in the past and would
            // otherwise get the overdue drawable.
            if (default(DateTime) == dueDate)
            {
                _linearLayout.SetBackgroundResource(Resource.Drawable.capsule_orange);

                // hitCount is static, so the toggle runs across every call and every bound layout:
                // the first unset date stays orange, and the second turns orangered and resets the
                // count.
                if (DroidConstants.hitCount == 0)
                {
                    DroidConstants.hitCount = DroidConstants.hitCount + 1;
                }
                else if (DroidConstants.hitCount == 1)
                {
                    DroidConstants.hitCount = 0;
                    _linearLayout.SetBackgroundResource(Resource.Drawable.capsule_orangered);
                }
            }
            else if (time.TotalDays < 0)
            {               
                _linearLayout.SetBackgroundResource(Resource.Drawable.capsule_orangered);
            }
            else if (days >= 0 && days <= 1)
            {
                _linearLayout.SetBackgroundResource(Resource.Drawable.capsule_red);
            }           
            else if (days > 1)
            {
                _linearLayout.SetBackgroundResource(Resource.Drawable.capsule_orange);
            }
            else
            {
                _linearLayout.SetBackgroundResource(Resource.Drawable.capsule_orange);
            }
        }        
        public override Type TargetType
        {
            get { return typeof(DateTime); }
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.OneWay; }
        }
    }
}
