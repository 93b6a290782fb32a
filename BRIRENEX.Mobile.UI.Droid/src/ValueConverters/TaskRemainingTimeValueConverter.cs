/*
 * Turns a task's remaining time into view visibility: the view is visible only while time is left
 * and collapsed when the remaining time is exactly zero or negative.
 */
using System;
using System.Globalization;
using Android.Graphics;
using MvvmCross.Converters;
using MvvmCross.UI;
using BRIRENEX.Mobile.Core.Models;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    public class TaskRemainingTimeValueConverter : MvxValueConverter<Core.Models.Task, MvxVisibility>
    {
        #region MvxValueConverter implementation

        protected override MvxVisibility Convert(Core.Models.Task value, Type targetType, object parameter, CultureInfo culture)
        {
            var ts = value.TaskRemainingTime;
            if (ts != TimeSpan.Zero)
            {
                if (ts.TotalSeconds > 0)
                {
                    return MvxVisibility.Visible;
                }
                else
                {
                    return MvxVisibility.Collapsed;
                }
            }
            else
            {
                return MvxVisibility.Collapsed;
            }
        }
        #endregion

		#region IValueConverter implementation

		/// <summary>
		/// This ConvertBack takes a language string instead of a CultureInfo, so it does not
		/// override the MvvmCross converter method and runs only when called directly; it returns
		/// an empty string.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, string language)
		{
			return "";
		}
		#endregion
	}
}
