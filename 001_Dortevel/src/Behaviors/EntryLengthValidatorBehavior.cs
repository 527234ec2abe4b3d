using Xamarin.Forms;

namespace Dortevel.Behaviors
{
    /// <summary>
    /// Keeps an entry's text at most MaxLenght characters long by cutting what is typed beyond it.
    /// </summary>
    public class EntryLengthValidatorBehavior : Behavior<Entry>
    {
        public int MaxLenght { get; set; }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= OnEntryTextChanged;
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            if (MaxLenght > 0 && e.NewTextValue != null && e.NewTextValue.Length > MaxLenght)
            {
                entry.Text = e.NewTextValue.Substring(0, MaxLenght);
            }
        }
    }
}
