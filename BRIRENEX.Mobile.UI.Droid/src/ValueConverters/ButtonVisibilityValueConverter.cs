/*
 * Converts any bound value to Collapsed, ignoring value and parameter, so every bound view is
 * hidden.
 */
using System;

using MvvmCross.Plugin.Visibility;
using MvvmCross.UI;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
	public class ButtonVisibilityValueConverter : MvxBaseVisibilityValueConverter
	{
		protected override MvxVisibility Convert(object value, object parameter, System.Globalization.CultureInfo culture)

		{
			return MvxVisibility.Collapsed;
		}
	}
}
