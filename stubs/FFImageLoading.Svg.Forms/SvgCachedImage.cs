// Stand-in for the NuGet package FFImageLoading.Svg.Forms (not served here): only the members the app uses.
using System;
using System.Globalization;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    /// <summary>A CachedImage whose source is an SVG file; drawing the SVG is the device renderer's work.</summary>
    public class SvgCachedImage : CachedImage
    {
    }

    /// <summary>Turns a file name or URL into an ImageSource, in XAML and in bindings.</summary>
    public class SvgImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ImageSource source) return source;
            var text = value as string;
            return string.IsNullOrWhiteSpace(text) ? null : new ImageSourceConverter().ConvertFromInvariantString(text);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
