/*
 * Changing either bindable property redraws the stars through its property-changed callback, and
 * the constructor draws once, so the default five empty stars show before any binding. All the
 * output is one label's text, built from Value clamped into 0..Max.
 */
using System;
using Xamarin.Forms;

namespace Dortevel
{
    /// <summary>
    /// Read-only row of Max stars with Value of them filled (rounded to the nearest whole star),
    /// as the product catalogue shows a product's average rating.
    /// </summary>
    public class Rating : ContentView
    {
        public static readonly BindableProperty MaxProperty =
            BindableProperty.Create(nameof(Max), typeof(int), typeof(Rating), 5,
                propertyChanged: (b, o, n) => ((Rating)b).Draw());

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double), typeof(Rating), 0d,
                propertyChanged: (b, o, n) => ((Rating)b).Draw());

        readonly Label _stars;

        public Rating()
        {
            _stars = new Label { TextColor = Color.FromHex("#FEC561"), FontSize = 16 };
            Content = _stars;
            Draw();
        }

        public int Max
        {
            get => (int)GetValue(MaxProperty);
            set => SetValue(MaxProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        void Draw()
        {
            // Draw does nothing until the constructor has created the label; the constructor's own
            // call then draws.
            if (_stars == null)
            {
                return;
            }
            // Worked case: Value 3.5, Max 5 clamps to 3.5 and rounds away from zero to 4, giving
            // "★★★★☆". Value 7 gives 5 filled and Value -1 gives none. A negative Max gives no
            // filled stars.
            int filled = (int)Math.Round(Math.Max(0, Math.Min(Value, Max)), MidpointRounding.AwayFromZero);
            // Math.Max keeps the empty-star count at zero or more, so a negative Max yields empty
            // text rather than an exception.
            _stars.Text = new string('★', filled) + new string('☆', Math.Max(0, Max - filled));
        }
    }
}
