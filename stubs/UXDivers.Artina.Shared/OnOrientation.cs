// Stand-in for the NuGet package UXDivers.Artina.Shared (not served here): only the members the app uses.
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UXDivers.Artina.Shared
{
    /// <summary>Which of the four values (phone/tablet, portrait/landscape) applies now.</summary>
    internal static class Orientation
    {
        internal static T Pick<T>(T portraitPhone, T landscapePhone, T portraitTablet, T landscapeTablet)
        {
            var page = Application.Current?.MainPage;
            var landscape = page != null && page.Width > 0 && page.Width > page.Height;
            if (Device.Idiom == TargetIdiom.Tablet)
                return landscape ? landscapeTablet : portraitTablet;
            return landscape ? landscapePhone : portraitPhone;
        }
    }

    /// <summary>A double chosen by device kind and orientation when the XAML is loaded. An unset value is -1 (Forms' "not set" for sizes).</summary>
    public class OnOrientationDouble : IMarkupExtension<double>
    {
        public double PortraitPhone { get; set; } = -1;
        public double LandscapePhone { get; set; } = -1;
        public double PortraitTablet { get; set; } = -1;
        public double LandscapeTablet { get; set; } = -1;

        public double ProvideValue(IServiceProvider serviceProvider)
            => Orientation.Pick(PortraitPhone, LandscapePhone, PortraitTablet, LandscapeTablet);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    /// <summary>LayoutOptions chosen by device kind and orientation when the XAML is loaded.</summary>
    public class OnOrientationLayoutOptions : IMarkupExtension<LayoutOptions>
    {
        public LayoutOptions PortraitPhone { get; set; } = LayoutOptions.Fill;
        public LayoutOptions LandscapePhone { get; set; } = LayoutOptions.Fill;
        public LayoutOptions PortraitTablet { get; set; } = LayoutOptions.Fill;
        public LayoutOptions LandscapeTablet { get; set; } = LayoutOptions.Fill;

        public LayoutOptions ProvideValue(IServiceProvider serviceProvider)
            => Orientation.Pick(PortraitPhone, LandscapePhone, PortraitTablet, LandscapeTablet);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
