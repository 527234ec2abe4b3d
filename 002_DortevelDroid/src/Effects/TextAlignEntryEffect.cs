/*
 * Sets the horizontal gravity of the EditText behind an Entry. The value comes from the Alignment
 * of the Dortevel.Effects.TextAlignEntryEffect found in the element's Effects list. OnAttached
 * maps Center, Start and End to CenterHorizontal, Left and Right and writes the result to the
 * control. The found effect is kept in a field for the property-change handler.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Android.Views;
using Dortevel.Effects;

[assembly: Xamarin.Forms.ExportEffect(typeof(Dortevel.Droid.Effects.TextAlignEntryEffect), "TextAlignEntryEffect")]

namespace Dortevel.Droid.Effects
{
    public class TextAlignEntryEffect : PlatformEffect
    {
        Dortevel.Effects.TextAlignEntryEffect _effect;
        /// <summary>
        /// This default, centred, is used when no matching effect is present or its Alignment is
        /// none of the three mapped values.
        /// </summary>
        GravityFlags _aligment = GravityFlags.CenterHorizontal;
        public TextAlignEntryEffect()
        {
        }

        protected override void OnAttached()
        {
            var effect = (Element?.Effects?.FirstOrDefault(e => e is Dortevel.Effects.TextAlignEntryEffect));

            if (effect != null)
                _effect = effect as Dortevel.Effects.TextAlignEntryEffect;

            if (Element is Entry)
            {
                var control = Control as Android.Widget.EditText;

                if (_effect != null)
                {
                    if (_effect.Alignment == Xamarin.Forms.TextAlignment.Center)
                        _aligment = GravityFlags.CenterHorizontal;
                    else if (_effect.Alignment == Xamarin.Forms.TextAlignment.Start)
                        _aligment = GravityFlags.Left;
                    else if (_effect.Alignment == Xamarin.Forms.TextAlignment.End)
                        _aligment = GravityFlags.Right;
                }

                // Gravity is replaced with a horizontal flag only. Vertical gravity set earlier,
                // such as CenterVertical from BorderlessEntryEffect, is overwritten, so the effect
                // attached last decides.
                control.Gravity = _aligment;
            }
        }

        protected override void OnDetached()
        {
        }

        protected override void OnElementPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);

            if(_effect !=null)
            if (args.PropertyName == "Alignment")
            {
                if (Element is Entry)
                {
                    var control = Control as Android.Widget.EditText;
                }
            }
        }
    }
}
