/*
 * Adds no conversion of its own: Convert passes every argument unchanged to the MvxValueConverter
 * base implementation, so it behaves exactly like that base converter.
 */
using System;
using Android.Content.Res;
using MvvmCross.Converters;
using MvvmCross.Plugin.Color;
using System.Globalization;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    public class ProjectAndJobValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return base.Convert(value, targetType, parameter, culture);
        }
    }
}
