/*
 * Watches property changes on a Forms View and reacts only to IsFocused, reading the element's
 * current IsFocusedProperty value. Attach and detach do nothing. Any exception raised in the
 * handler is caught and written to the console.
 */
using System;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

[assembly: Xamarin.Forms.ExportEffect(typeof(Dortevel.Droid.Effects.FocusEffect), "FocusEffect")]

namespace Dortevel.Droid.Effects
{
    public class FocusEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
        }

        protected override void OnDetached()
        {
        }

        protected override void OnElementPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            // The base handler runs before the focus check.
            base.OnElementPropertyChanged(args);
            try
            {
                var view = Element as View;


                if (args.PropertyName == "IsFocused")
                {
                    bool result = (bool)view.GetValue(VisualElement.IsFocusedProperty);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Cannot set property on attached control. Error: ", ex.Message);
            }
        }
    }
}
