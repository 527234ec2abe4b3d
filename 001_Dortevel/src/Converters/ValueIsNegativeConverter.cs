/*
 * Yields true when a bound float is below zero, for example -0.5 gives true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dortevel.Converters
{
	public class ValueIsNegativeConverter : IValueConverter
	{
		public ValueIsNegativeConverter()
		{

		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Unboxing needs an exact float, so a boxed double, int or null throws.
			return (float)value < 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
