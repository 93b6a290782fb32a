/*
 * MvvmCross value converter whose Convert passes everything to the MvxValueConverter base and adds
 * no conversion of its own.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BRIRENEX.Mobile.ValueConverters
{
    public class TimerColorValueConverter : MvxValueConverter
    {
        public override object Convert(
            object value, Type targetType, object parameter, CultureInfo culture)
        {
            return base.Convert(value, targetType, parameter, culture);
        }
    }
}
