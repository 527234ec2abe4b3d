/*
 * Returns true only when the bound value is a string holding an absolute http or https URL, and
 * false for anything else.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dortevel.Converters
{
    public class StringContentToBoolConverter : IValueConverter
    {
        public StringContentToBoolConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var urlString = value as string;
            if (string.IsNullOrWhiteSpace(urlString))
                return false;

            return Uri.TryCreate(urlString, UriKind.Absolute, out var urlResult)
                 && (urlResult?.Scheme == Uri.UriSchemeHttp || urlResult?.Scheme == Uri.UriSchemeHttps);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Empty;
        }
    }
}
