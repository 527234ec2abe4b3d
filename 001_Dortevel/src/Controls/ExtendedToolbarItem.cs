/*
 * Adds five bindable badge properties to ToolbarItem: a zero count, white text on red, a
 * transparent border and a font size of 10 by default. The constructor passes every argument to
 * ToolbarItem's, so name, icon, action, order and priority behave as they do on a plain item.
 */
using System;
using Xamarin.Forms;

namespace Dortevel.Controls
{
    /// <summary>
    /// A toolbar item with a badge; the Android NavigationPageRenderer draws the badge from these
    /// properties and redraws it when one of them changes.
    /// </summary>
    public class ExtendedToolbarItem : ToolbarItem
    {
        /// <summary>
        /// The count is stored as given; no range check is made here.
        /// </summary>
        public static readonly BindableProperty BadgeCountProperty = BindableProperty.Create(nameof(BadgeCount), typeof(int), typeof(ExtendedToolbarItem), 0);
        public static readonly BindableProperty BadgeColorProperty = BindableProperty.Create(nameof(BadgeColor), typeof(Color), typeof(ExtendedToolbarItem), Color.Red);
        public static readonly BindableProperty BadgeTextColorProperty = BindableProperty.Create(nameof(BadgeTextColor), typeof(Color), typeof(ExtendedToolbarItem), Color.White);
        public static readonly BindableProperty BadgeBorderColorProperty = BindableProperty.Create(nameof(BadgeBorderColor), typeof(Color), typeof(ExtendedToolbarItem), Color.Transparent);
        /// <summary>
        /// Typed double, hence the 10d literal; an int default would not match the declared type
        /// and Create would reject it.
        /// </summary>
        public static readonly BindableProperty BadgeFontSizeProperty = BindableProperty.Create(nameof(BadgeFontSize), typeof(double), typeof(ExtendedToolbarItem), 10d);

        /// <summary>
        /// There is no parameterless constructor, so code or XAML arguments must supply the name,
        /// icon and action; order and priority fall back to Default and 0.
        /// </summary>
        public ExtendedToolbarItem(string name, string icon, Action activated, ToolbarItemOrder order = ToolbarItemOrder.Default, int priority = 0)
            : base(name, icon, activated, order, priority)
        {
        }

        public int BadgeCount { get => (int)GetValue(BadgeCountProperty); set => SetValue(BadgeCountProperty, value); }
        public Color BadgeColor { get => (Color)GetValue(BadgeColorProperty); set => SetValue(BadgeColorProperty, value); }
        public Color BadgeTextColor { get => (Color)GetValue(BadgeTextColorProperty); set => SetValue(BadgeTextColorProperty, value); }
        public Color BadgeBorderColor { get => (Color)GetValue(BadgeBorderColorProperty); set => SetValue(BadgeBorderColorProperty, value); }
        public double BadgeFontSize { get => (double)GetValue(BadgeFontSizeProperty); set => SetValue(BadgeFontSizeProperty, value); }
    }
}
