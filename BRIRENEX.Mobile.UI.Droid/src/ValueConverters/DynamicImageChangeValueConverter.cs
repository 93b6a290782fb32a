/*
 * Maps a status number to a drawable for a colored list strip: 2 gives yellow, 3 gives red, and 1
 * or any other value gives green.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    public class DynamicImageChangeValueConverter : MvxValueConverter<int>
    {
        protected override object Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            var imageName = string.Empty;
            // Any value not listed, including 0 and negatives, falls to the default green strip,
            // the same as 1.
            switch (value)
            {
                case 1:
                    imageName = "@drawable/greenstriponlist";
                    break;
                case 2:
                    imageName = "@drawable/yellowstriponlist";
                    break;
                case 3:
                    imageName = "@drawable/redstriponlist";
                    break;
                default:
                    imageName = "@drawable/greenstriponlist";
                    break;
            }
            return imageName;
        }
    }
}
