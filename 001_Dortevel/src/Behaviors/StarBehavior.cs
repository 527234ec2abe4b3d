using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dortevel.Behaviors
{
    /// <summary>
    /// Turns the view it is attached to into one star of a rating row. The stars of a row are the
    /// sibling views (same parent layout) that carry a StarBehavior with the same GroupName; their
    /// order in the layout gives each star its value (first = 1). Tapping a star lights it and the
    /// ones before it, turns off the ones after it, writes the value to Rating and runs Command
    /// with the value as an int. Rating and ResetRating coming from the view model light the first
    /// N stars of the row (0 or -1 turn them all off).
    /// Behaviors are not in the visual tree, so the behavior takes the BindingContext of its view.
    /// </summary>
    public class StarBehavior : Behavior<View>
    {
        public static readonly BindableProperty GroupNameProperty =
            BindableProperty.Create(nameof(GroupName), typeof(string), typeof(StarBehavior), null);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(StarBehavior), null);

        public static readonly BindableProperty RatingProperty =
            BindableProperty.Create(nameof(Rating), typeof(int), typeof(StarBehavior), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((StarBehavior)b).ShowRating((int)n));

        public static readonly BindableProperty ResetRatingProperty =
            BindableProperty.Create(nameof(ResetRating), typeof(int), typeof(StarBehavior), 0,
                propertyChanged: (b, o, n) => ((StarBehavior)b).ShowRating((int)n));

        public static readonly BindableProperty IsStarredProperty =
            BindableProperty.Create(nameof(IsStarred), typeof(bool), typeof(StarBehavior), false);

        View _view;
        TapGestureRecognizer _tap;

        public string GroupName
        {
            get => (string)GetValue(GroupNameProperty);
            set => SetValue(GroupNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public int Rating
        {
            get => (int)GetValue(RatingProperty);
            set => SetValue(RatingProperty, value);
        }

        public int ResetRating
        {
            get => (int)GetValue(ResetRatingProperty);
            set => SetValue(ResetRatingProperty, value);
        }

        public bool IsStarred
        {
            get => (bool)GetValue(IsStarredProperty);
            set => SetValue(IsStarredProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            _view = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;

            _tap = new TapGestureRecognizer();
            _tap.Tapped += OnTapped;
            bindable.GestureRecognizers.Add(_tap);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            if (_tap != null)
            {
                _tap.Tapped -= OnTapped;
                bindable.GestureRecognizers.Remove(_tap);
                _tap = null;
            }
            _view = null;
            base.OnDetachingFrom(bindable);
        }

        void OnViewBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = _view?.BindingContext;
        }

        /// <summary>
        /// The stars of this row, in layout order. A view outside a layout is a row of one.
        /// </summary>
        List<StarBehavior> Group()
        {
            if (_view?.Parent is Layout<View> layout)
            {
                return layout.Children
                    .SelectMany(child => child.Behaviors.OfType<StarBehavior>())
                    .Where(star => star.GroupName == GroupName)
                    .ToList();
            }
            return new List<StarBehavior> { this };
        }

        /// <summary>
        /// Value of this star in its row, 1 for the first.
        /// </summary>
        int Position => Group().IndexOf(this) + 1;

        void ShowRating(int value)
        {
            IsStarred = value > 0 && Position <= value;
        }

        void OnTapped(object sender, System.EventArgs e)
        {
            int value = Position;
            foreach (var star in Group())
            {
                star.IsStarred = star.Position <= value;
            }

            Rating = value;

            if (Command != null && Command.CanExecute(value))
            {
                Command.Execute(value);
            }
        }
    }
}
