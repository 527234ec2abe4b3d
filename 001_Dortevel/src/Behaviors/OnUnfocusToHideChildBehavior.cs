/*
 * Lets a tap on one view move focus to another. Attaching adds a tap recognizer whose command
 * calls ExecuteTapOnBindable, which focuses Element. Also defines a converter that reads the
 * IsFocused flag from focus event arguments.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dortevel.Behaviors
{
    public class OnTapSetElementFocusBehavior : Behavior<View>
    {
        public View Element { get; set; }
        public OnTapSetElementFocusBehavior()
        {
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command<View>(ExecuteTapOnBindable)
            });
        }

        protected override void OnDetachingFrom(View bindable)
        {
            base.OnDetachingFrom(bindable);
            // Removes every gesture recognizer on the view, including any that this behavior did
            // not add.
            bindable.GestureRecognizers.Clear();
        }
        /// <summary>
        /// Ignores its argument and does nothing while Element is null.
        /// </summary>
        void ExecuteTapOnBindable(View view)
        {
            if (Element != null)
                Element.Focus();
        }
    }
}
namespace Dortevel.Behaviors
{
    public class ShadowBehavior: Behavior<View>
    {
        public ShadowBehavior()
        {

        }
    }

    public class OnUnfocusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as FocusEventArgs).IsFocused;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
