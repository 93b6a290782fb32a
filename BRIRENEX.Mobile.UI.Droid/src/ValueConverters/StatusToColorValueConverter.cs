/*
 * Maps a status number to a color, but every case, whether 1, 2, 3 or any other value, yields
 * gray, so the result does not depend on the input.
 */
using System;
using Android.Graphics;
using MvvmCross.Converters;
using System.Globalization;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    public class StatusToColorValueConverter : MvxValueConverter<int, Color>
    {
        #region IValueConverter implementation

        protected override Color Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            Color color = Color.Gray;
            switch (value)
            {
                case 1:
                    color = Color.Gray;
                    break;
                case 2:
                    color = Color.Gray;
                    break;
                case 3:
                    color = Color.Gray;
			        break;
                default:
                    color = Color.Gray;
                    break;
            }
            return color;
        }

        #endregion
    }
}
