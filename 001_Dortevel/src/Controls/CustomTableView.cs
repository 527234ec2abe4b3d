/*
 * Extends TableView with seven bindable styling properties. Each is a plain wrapper over GetValue
 * and SetValue with no change callback, so setting one only stores the value for a renderer to
 * read and nothing here applies it.
 */
using Xamarin.Forms;

namespace Dortevel.Controls
{
    /// <summary>
    /// A TableView whose row separators and group headers the platform renderer styles (002:
    /// CustomTableViewRenderer reads these properties).
    /// </summary>
    public class CustomTableView : TableView
    {
        /// <summary>
        /// Default leaves row separators to the platform's own choice, and None is the other
        /// SeparatorVisibility value.
        /// </summary>
        public static readonly BindableProperty SeperatorVisibleProperty =
            BindableProperty.Create(nameof(SeperatorVisible), typeof(SeparatorVisibility), typeof(CustomTableView), SeparatorVisibility.Default);

        /// <summary>
        /// Group header separators are set apart from row separators, so one can be hidden while
        /// the other stays.
        /// </summary>
        public static readonly BindableProperty GroupHeaderSeperatorVisibleProperty =
            BindableProperty.Create(nameof(GroupHeaderSeperatorVisible), typeof(SeparatorVisibility), typeof(CustomTableView), SeparatorVisibility.Default);

        /// <summary>
        /// Color.Default marks the colour as not chosen rather than naming a real colour.
        /// </summary>
        public static readonly BindableProperty GroupHeaderSeperatorColorProperty =
            BindableProperty.Create(nameof(GroupHeaderSeperatorColor), typeof(Color), typeof(CustomTableView), Color.Default);

        /// <summary>
        /// Color.Default again means no header text colour has been picked.
        /// </summary>
        public static readonly BindableProperty GroupHeaderTextColorProperty =
            BindableProperty.Create(nameof(GroupHeaderTextColor), typeof(Color), typeof(CustomTableView), Color.Default);

        /// <summary>
        /// The default is written as 14f because the property is typed float;
        /// BindableProperty.Create rejects a default value whose type doesn't match the declared
        /// type.
        /// </summary>
        public static readonly BindableProperty GroupHeaderTextSizeProperty =
            BindableProperty.Create(nameof(GroupHeaderTextSize), typeof(float), typeof(CustomTableView), 14f);

        /// <summary>
        /// Start places header text at the leading edge; Center and End are the other choices.
        /// </summary>
        public static readonly BindableProperty GroupHeaderHorizontalPositionProperty =
            BindableProperty.Create(nameof(GroupHeaderHorizontalPosition), typeof(TextAlignment), typeof(CustomTableView), TextAlignment.Start);

        /// <summary>
        /// FontAttributes is a flags enum, so Bold and Italic can be combined in one value.
        /// </summary>
        public static readonly BindableProperty GroupHeaderFontAttributesProperty =
            BindableProperty.Create(nameof(GroupHeaderFontAttributes), typeof(FontAttributes), typeof(CustomTableView), FontAttributes.None);

        public SeparatorVisibility SeperatorVisible
        {
            get => (SeparatorVisibility)GetValue(SeperatorVisibleProperty);
            set => SetValue(SeperatorVisibleProperty, value);
        }

        public SeparatorVisibility GroupHeaderSeperatorVisible
        {
            get => (SeparatorVisibility)GetValue(GroupHeaderSeperatorVisibleProperty);
            set => SetValue(GroupHeaderSeperatorVisibleProperty, value);
        }

        public Color GroupHeaderSeperatorColor
        {
            get => (Color)GetValue(GroupHeaderSeperatorColorProperty);
            set => SetValue(GroupHeaderSeperatorColorProperty, value);
        }

        public Color GroupHeaderTextColor
        {
            get => (Color)GetValue(GroupHeaderTextColorProperty);
            set => SetValue(GroupHeaderTextColorProperty, value);
        }

        /// <summary>
        /// Code must assign a float here, for example 16f, because the property is typed float and
        /// not double.
        /// </summary>
        public float GroupHeaderTextSize
        {
            get => (float)GetValue(GroupHeaderTextSizeProperty);
            set => SetValue(GroupHeaderTextSizeProperty, value);
        }

        public TextAlignment GroupHeaderHorizontalPosition
        {
            get => (TextAlignment)GetValue(GroupHeaderHorizontalPositionProperty);
            set => SetValue(GroupHeaderHorizontalPositionProperty, value);
        }

        public FontAttributes GroupHeaderFontAttributes
        {
            get => (FontAttributes)GetValue(GroupHeaderFontAttributesProperty);
            set => SetValue(GroupHeaderFontAttributesProperty, value);
        }
    }
}
