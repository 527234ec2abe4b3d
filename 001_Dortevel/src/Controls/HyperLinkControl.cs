/*
 * A Label that underlines its own text and passes each tap to its own Command property.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Dortevel.Controls
{
    /// <summary>
    /// An underlined label that runs Command when tapped.
    /// </summary>
    public class HyperLinkControl : Label
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(HyperLinkControl), null);

        public HyperLinkControl()
        {
            TextDecorations = TextDecorations.Underline;
            var tap = new TapGestureRecognizer();
            // The tap recognizer's Command is bound to this label's Command, with the label as
            // source, so later changes follow and the BindingContext plays no part; no
            // CommandParameter is set, so Execute receives null.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            GestureRecognizers.Add(tap);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}
