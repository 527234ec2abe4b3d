/*
 * Lets the Android text behind a Xamarin.Forms Label resize uniformly to fit, within the size
 * range set on the shared effect. The assembly attributes register it as
 * "Dortevel.AdjustWidthLabelEffect"; attaching applies the settings once.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using AWL = Dortevel.Effects.AdjustWidthLabelEffect;

[assembly: Xamarin.Forms.ResolutionGroupName("Dortevel")]
[assembly: Xamarin.Forms.ExportEffect(typeof(Dortevel.Droid.Effects.AdjustWidthLabelEffect), "AdjustWidthLabelEffect")]

namespace Dortevel.Droid.Effects
{
    public class AdjustWidthLabelEffect : PlatformEffect
    {
        AWL _effect;
        protected override void OnAttached()
        {
            // Settings live on the cross-platform effect attached to the same element, so that
            // instance is looked up among its effects.
            var found = Element?.Effects?.FirstOrDefault(e => e is AWL);
            if (found != null)
                _effect = found as AWL;

            if (Element is Label label)
            {
                if (Control is TextView textView)
                {
                    // Sp is the default; any unit other than Dip or Px keeps it.
                    var unit = ComplexUnitType.Sp;
                    switch (_effect.UnitFontSize)
                    {
                        case Dortevel.Effects.Unit.Dip:
                            unit = ComplexUnitType.Dip;
                            break;
                        case Dortevel.Effects.Unit.Px:
                            unit = ComplexUnitType.Px;
                            break;
                    }

                    // Casting truncates, so a minimum of 10.7 becomes 10; step 1 permits every
                    // whole size between the bounds.
                    textView.SetAutoSizeTextTypeUniformWithConfiguration((int)_effect.MinFontSize, (int)_effect.MaxFontSize, 1, (int)unit);
                }
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
