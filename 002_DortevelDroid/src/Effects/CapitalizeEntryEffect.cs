/*
 * Forces upper-case text in an EditText. It sets the cap-characters input flag, which the keyboard
 * uses, and appends an AllCaps input filter, which converts text as it is entered.
 */
using Android.Text;
using Android.Widget;
using System.Collections.Generic;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportEffect(typeof(Dortevel.Droid.Effects.CapitalizeEntryEffect), "CapitalizeEntryEffect")]

namespace Dortevel.Droid.Effects
{
    public class CapitalizeEntryEffect : PlatformEffect
    {
        public CapitalizeEntryEffect()
        {
        }

        protected override void OnAttached()
        {
            if (Control is EditText editText)
            {
                editText.InputType = Android.Text.InputTypes.TextFlagCapCharacters;
                // The current filters are copied first, so adding AllCaps keeps them instead of
                // replacing them.
                List<IInputFilter> filters = new List<IInputFilter>(editText.GetFilters());
                filters.Add(new InputFilterAllCaps());
                editText.SetFilters(filters.ToArray());
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
