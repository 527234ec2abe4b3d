/*
 * Negates a bound boolean for display, while converting back passes the value through unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dortevel.Converters
{
    public class BoolInverseConverter : IValueConverter
    {
        public BoolInverseConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A direct unboxing cast, so null throws NullReferenceException and a non-bool value
            // throws InvalidCastException.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
