// Stand-in for MvvmCross's value converters.
using System;
using System.Globalization;

namespace MvvmCross.Converters
{
    /// <summary>
    /// Untyped converters return the input unchanged both ways, the typed bases convert any value
    /// that is not a TFrom (null included) as default(TFrom), and neither typed base overrides
    /// ConvertBack, which passes the value through.
    /// </summary>
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>The base passes values through unchanged.</summary>
    public abstract class MvxValueConverter : IMvxValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }

    public abstract class MvxValueConverter<TFrom> : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is TFrom from ? Convert(from, targetType, parameter, culture) : Convert(default(TFrom), targetType, parameter, culture);

        protected virtual object Convert(TFrom value, Type targetType, object parameter, CultureInfo culture) => value;
    }

    public abstract class MvxValueConverter<TFrom, TTo> : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is TFrom from ? Convert(from, targetType, parameter, culture) : Convert(default(TFrom), targetType, parameter, culture);

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture) => default(TTo);
    }
}
