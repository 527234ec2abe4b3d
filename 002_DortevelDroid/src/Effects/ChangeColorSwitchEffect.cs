/*
 * Tints a SwitchCompat's track and thumb using four colours read from ChangeColorEffect's attached
 * properties: a track and a thumb colour for checked, and the same pair for unchecked. OnAttached
 * reads the colours, paints the pair for the current state and subscribes to CheckedChange. The
 * handler repaints on every toggle, and OnDetached unsubscribes.
 */
using Android.Widget;
using Android.Graphics;
using Android.OS;
using AndroidX.AppCompat.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Dortevel.Effects;
using Color = Xamarin.Forms.Color;

namespace Dortevel.Droid.Effects
{
    public class ChangeColorSwitchEffect : PlatformEffect
    {
        /// <summary>
        /// The colours are cached in OnAttached so the CheckedChange handler can reuse them without
        /// reading the element again.
        /// </summary>
        Color _trueColor;
        Color _falseColor;

        Color _thumbTrueColor;
        Color _thumbFalseColor;
        public ChangeColorSwitchEffect()
        {
        }
        protected override void OnAttached()
        {
            // Below API 16 nothing is read or subscribed. OnDetached uses the same check, so it
            // only removes a handler that was added.
            if ((int)Build.VERSION.SdkInt >= 16)
            {
                _thumbTrueColor = (Color)Element.GetValue(ChangeColorEffect.ThumbTrueColorProperty);
                _thumbFalseColor = (Color)Element.GetValue(ChangeColorEffect.ThumbFalseColorProperty);
                _trueColor = (Color)Element.GetValue(ChangeColorEffect.TrueColorProperty);
                _falseColor = (Color)Element.GetValue(ChangeColorEffect.FalseColorProperty);

                ((SwitchCompat)Control).CheckedChange += OnCheckedChange;

                // Multiply blends the colour with the drawable's own pixels rather than replacing
                // them, so the original shading still shows.
                if (((SwitchCompat)Control).Checked)
                {
                    ((SwitchCompat)Control).TrackDrawable.SetColorFilter(_trueColor.ToAndroid(), PorterDuff.Mode.Multiply);
                }
                else
                {
                    ((SwitchCompat)Control).TrackDrawable.SetColorFilter(_falseColor.ToAndroid(), PorterDuff.Mode.Multiply);
                }

                ((SwitchCompat)Control).ThumbDrawable.SetColorFilter((((SwitchCompat)Control).Checked ? _thumbTrueColor : _thumbFalseColor).ToAndroid(), PorterDuff.Mode.Multiply);
            }
        }

        protected override void OnDetached()
        {
            if ((int)Build.VERSION.SdkInt >= 16)
            {
                if (Control != null)
                {
                    ((SwitchCompat)Control).CheckedChange -= OnCheckedChange;
                }
            }
        }

        void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs checkedChangeEventArgs)
        {
            // The handler assigns Checked the value the event already reports. CompoundButton
            // notifies listeners only when the state really changes, so this does not re-enter the
            // handler.
            if (checkedChangeEventArgs.IsChecked)
            {
                ((SwitchCompat)Control).TrackDrawable.SetColorFilter(_trueColor.ToAndroid(), PorterDuff.Mode.Multiply);
                ((SwitchCompat)Control).ThumbDrawable.SetColorFilter(_thumbTrueColor.ToAndroid(), PorterDuff.Mode.Multiply);
                ((SwitchCompat)Control).Checked = true;
            }
            else
            {
                ((SwitchCompat)Control).TrackDrawable.SetColorFilter(_falseColor.ToAndroid(), PorterDuff.Mode.Multiply);
                ((SwitchCompat)Control).ThumbDrawable.SetColorFilter(_thumbFalseColor.ToAndroid(), PorterDuff.Mode.Multiply);
                ((SwitchCompat)Control).Checked = false;
            }
        }
    }
}
