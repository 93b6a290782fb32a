/*
 * Colors an availability entry orange when its GlobalEvent flag is set and black otherwise.
 */
using System;
using Android.Content.Res;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.Plugin.Color;
using BRIRENEX.Mobile.Core.Models;
using Android.Graphics;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    public class LBEventColorValueConverter : MvxValueConverter<VendorAvailability, Color>
    {
        protected override Color Convert(VendorAvailability value, Type targetType, object parameter, CultureInfo culture)
        {
            Color color = Color.Black;
            if (value.GlobalEvent)
            {
                color = Color.Orange;
            }
            else
            {
                color = Color.Black;
            }
            return color;
        }
    }
}
