using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Dortevel.Controls;

namespace Dortevel.Droid.Renderers
{
    /// <summary>
    /// The count badge NavigationPageRenderer layers over an ExtendedToolbarItem's icon: a filled
    /// circle in the badge colour at the top right corner, with the text centred on it in the text
    /// colour.
    /// </summary>
    public class BadgeDrawable : Drawable
    {
        readonly Paint _badgePaint;
        readonly Paint _textPaint;
        readonly Rect _textBounds = new Rect();
        string _text = string.Empty;

        /// <summary>
        /// The toolbar item this badge counts for, so a change of its count finds this badge.
        /// </summary>
        public ExtendedToolbarItem ReferenceFormsItem { get; set; }

        public BadgeDrawable(Context context, Color badgeColor, Color textColor)
        {
            _badgePaint = new Paint(PaintFlags.AntiAlias) { Color = badgeColor };
            _badgePaint.SetStyle(Paint.Style.Fill);

            _textPaint = new Paint(PaintFlags.AntiAlias) { Color = textColor, TextAlign = Paint.Align.Center };
            _textPaint.SetTypeface(Typeface.DefaultBold);
            _textPaint.TextSize = 10 * context.Resources.DisplayMetrics.ScaledDensity;
        }

        /// <summary>
        /// Replaces the text and redraws the badge in place.
        /// </summary>
        public void SetBadgeText(string text)
        {
            _text = text;
            InvalidateSelf();
        }

        public override void Draw(Canvas canvas)
        {
            if (string.IsNullOrEmpty(_text))
                return;

            var bounds = Bounds;
            float radius = System.Math.Min(bounds.Width(), bounds.Height()) / 3f;
            float centerX = bounds.Right - radius;
            float centerY = bounds.Top + radius;
            canvas.DrawCircle(centerX, centerY, radius, _badgePaint);

            _textPaint.GetTextBounds(_text, 0, _text.Length, _textBounds);
            canvas.DrawText(_text, centerX, centerY + _textBounds.Height() / 2f, _textPaint);
        }

        public override void SetAlpha(int alpha)
        {
        }

        public override void SetColorFilter(ColorFilter colorFilter)
        {
        }

        public override int Opacity => (int)Format.Translucent;
    }
}
