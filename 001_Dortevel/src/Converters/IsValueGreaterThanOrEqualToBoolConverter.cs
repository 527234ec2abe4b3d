/*
 * Compares a bound string or int with an integer given as the converter parameter. ProvideValue
 * returns the instance itself, so XAML can use the converter inline as a markup extension.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Converters
{
    public class IsValueGreaterThanOrEqualToBoolConverter : IValueConverter, IMarkupExtension
    {
        public IsValueGreaterThanOrEqualToBoolConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are neither string nor int, including null, count as 0.
            var intValue = 0;
            if (value is string)
            {
                intValue = int.Parse((string)value);
            }
            else if (value is int)
            {
                var valueToParse = (int)value;
                intValue = valueToParse;
            }

            // The parameter must be a numeric string, otherwise the cast or int.Parse throws. For
            // example, value "5" with parameter "3" gives true.
            var intParameter = int.Parse((string)parameter);

            return intValue >= intParameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
