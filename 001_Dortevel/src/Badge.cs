/*
 * Shows a small counter in a rounded frame that sits over a tile. Every badge property goes
 * through one Update method, which each property-changed callback calls and the constructor calls
 * once. That single path keeps the label text, the colours and the visibility in line with the
 * current property values.
 */
using Xamarin.Forms;

namespace Dortevel
{
    /// <summary>
    /// Round counter drawn over a tile. With BadgeAutoHide it is hidden while its text is empty
    /// or "0".
    /// </summary>
    public class Badge : ContentView
    {
        /// <summary>
        /// Property-changed callbacks run only when a value actually changes, so the defaults
        /// (empty text, white on red, no auto-hide) reach the label through the constructor's own
        /// Update call.
        /// </summary>
        public static readonly BindableProperty BadgeTextProperty =
            BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(Badge), string.Empty,
                propertyChanged: (b, o, n) => ((Badge)b).Update());

        public static readonly BindableProperty BadgeTextColorProperty =
            BindableProperty.Create(nameof(BadgeTextColor), typeof(Color), typeof(Badge), Color.White,
                propertyChanged: (b, o, n) => ((Badge)b).Update());

        public static readonly BindableProperty BadgeBackgroundColorProperty =
            BindableProperty.Create(nameof(BadgeBackgroundColor), typeof(Color), typeof(Badge), Color.Red,
                propertyChanged: (b, o, n) => ((Badge)b).Update());

        public static readonly BindableProperty BadgeAutoHideProperty =
            BindableProperty.Create(nameof(BadgeAutoHide), typeof(bool), typeof(Badge), false,
                propertyChanged: (b, o, n) => ((Badge)b).Update());

        readonly Label _label;
        readonly Frame _frame;

        public Badge()
        {
            // Bold 12-point centred text fits inside the 20-unit-high frame below.
            _label = new Label
            {
                FontSize = 12,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // A corner radius of 10 on a height of 20 rounds the ends fully, so one digit gives a
            // circle and longer text a pill; padding is 6 at the sides and 2 above and below.
            _frame = new Frame
            {
                Padding = new Thickness(6, 2),
                CornerRadius = 10,
                HasShadow = false,
                MinimumWidthRequest = 20,
                HeightRequest = 20,
                Content = _label
            };
            // The frame is the whole content, so hiding the Badge hides the frame and its label
            // together.
            Content = _frame;
            Update();
        }

        public string BadgeText
        {
            get => (string)GetValue(BadgeTextProperty);
            set => SetValue(BadgeTextProperty, value);
        }

        public Color BadgeTextColor
        {
            get => (Color)GetValue(BadgeTextColorProperty);
            set => SetValue(BadgeTextColorProperty, value);
        }

        public Color BadgeBackgroundColor
        {
            get => (Color)GetValue(BadgeBackgroundColorProperty);
            set => SetValue(BadgeBackgroundColorProperty, value);
        }

        public bool BadgeAutoHide
        {
            get => (bool)GetValue(BadgeAutoHideProperty);
            set => SetValue(BadgeAutoHideProperty, value);
        }

        void Update()
        {
            // Skips the work until the constructor has built the label; Update also reads _frame,
            // which the constructor sets before its own Update call.
            if (_label == null)
            {
                return;
            }
            _label.Text = BadgeText;
            _label.TextColor = BadgeTextColor;
            _frame.BackgroundColor = BadgeBackgroundColor;
            // With BadgeAutoHide false the badge always shows. With it true, null, "" and exactly
            // "0" hide the badge, while "00" or " " keep it visible because only those three
            // values are checked.
            IsVisible = !BadgeAutoHide || !(string.IsNullOrEmpty(BadgeText) || BadgeText == "0");
        }
    }
}
