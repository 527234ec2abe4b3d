/*
 * Strips the background line and padding from the EditText behind an Entry or Picker. The
 * element's own Forms background colour is kept, and other elements get transparent. On API 21 and
 * up the tint is cleared and that colour is set. Older versions filter the existing background
 * instead. Both paths then zero the padding and align text to the centre-left.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportEffect(typeof(Dortevel.Droid.Effects.BorderlessEntryEffect), "BorderlessEntryEffect")]

namespace Dortevel.Droid.Effects
{
    public class BorderlessEntryEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            var newColor = Android.Graphics.Color.Transparent;
            if (Element is Entry)
            {
                newColor = ((Entry)Element).BackgroundColor.ToAndroid();
            }
            if (Element is Picker)
            {
                newColor = ((Picker)Element).BackgroundColor.ToAndroid();
            }
            if (Control is Android.Widget.EditText editText && Element != null)
            {
                // BackgroundTintList exists only from API 21. Below that, SrcAtop paints
                // transparent over the current drawable, and the element's background colour is
                // not applied.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                {
                    editText.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Xamarin.Forms.Color.Transparent.ToAndroid());
                    editText.SetBackgroundColor(newColor);

                }
                else
                {
                    editText.Background.SetColorFilter(Xamarin.Forms.Color.Transparent.ToAndroid(), Android.Graphics.PorterDuff.Mode.SrcAtop);
                }

                editText.SetPadding(0, 0, 0, 0);

                editText.Gravity = Android.Views.GravityFlags.CenterVertical | Android.Views.GravityFlags.Left;
                editText.TextAlignment = Android.Views.TextAlignment.Gravity;
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
