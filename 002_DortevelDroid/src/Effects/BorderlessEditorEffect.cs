/*
 * Makes a multi-line Android editor borderless. It gives the native EditText a transparent
 * GradientDrawable as its background and adds the multi-line flag to its raw input type.
 * OnDetached puts nothing back.
 */
using Android.Graphics;

[assembly: Xamarin.Forms.ExportEffect(typeof(Dortevel.Droid.Effects.BorderlessEditorEffect), "BorderlessEditorEffect")]

namespace Dortevel.Droid.Effects
{
    public class BorderlessEditorEffect : Xamarin.Forms.Platform.Android.PlatformEffect
    {
        protected override void OnAttached()
        {
            if (Control is Android.Widget.EditText editText)
            {
                var textInputBackground = new Android.Graphics.Drawables.GradientDrawable();
                textInputBackground.SetColor(Android.Graphics.Color.Transparent.ToArgb());
                editText.SetBackgroundDrawable(textInputBackground);
                // SetRawInputType changes only the content type integer and leaves the key
                // listener alone.
                editText.SetRawInputType(Android.Text.InputTypes.TextFlagMultiLine);
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
