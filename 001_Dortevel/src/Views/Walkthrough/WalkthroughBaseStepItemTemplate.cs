/*
 * Declares the bindable properties that the derived step views bind to in their XAML; each one has
 * a default, so a step that leaves some unset still shows. OnParentSet is the only place the three
 * events are raised. It keys them to the view gaining or losing a parent, and a private flag
 * records whether the view has ever had one.
 */
using System;
using System.Windows.Input;
using Dortevel.Views.Login;
using Xamarin.Forms;

namespace Dortevel.Views.Walkthrough
{
    /// <summary>
    /// Base of the walkthrough step views (WalkthroughStepItemTemplate,
    /// WalkthroughGradientStepTemplate). It holds the texts, colours and images a step shows, and
    /// raises the events their XAML triggers start animations on: ItemInitialized the first time
    /// the step is put on screen, ItemAppearing each time it is put on screen, ItemDisappearing
    /// when it is taken off.
    /// </summary>
    public class WalkthroughBaseStepItemTemplate : ContentView
    {
        /// <summary>
        /// The text properties default to an empty string rather than null, so a bound label that
        /// is never set shows nothing.
        /// </summary>
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(string), typeof(WalkthroughBaseStepItemTemplate), string.Empty);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(WalkthroughBaseStepItemTemplate), string.Empty);

        public static readonly BindableProperty IconTextProperty =
            BindableProperty.Create(nameof(IconText), typeof(string), typeof(WalkthroughBaseStepItemTemplate), string.Empty);

        /// <summary>
        /// Color.Default leaves the icon colour to the platform's own default until a step sets
        /// one.
        /// </summary>
        public static readonly BindableProperty IconColorProperty =
            BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(WalkthroughBaseStepItemTemplate), Color.Default);

        /// <summary>
        /// Steps that do not set their own button text show "Siguiente".
        /// </summary>
        public static readonly BindableProperty ButtonTextProperty =
            BindableProperty.Create(nameof(ButtonText), typeof(string), typeof(WalkthroughBaseStepItemTemplate), "Siguiente");

        public static readonly BindableProperty StepBackgroundImageProperty =
            BindableProperty.Create(nameof(StepBackgroundImage), typeof(ImageSource), typeof(WalkthroughBaseStepItemTemplate), null);

        public static readonly BindableProperty RightIconProperty =
            BindableProperty.Create(nameof(RightIcon), typeof(RightButtonTtype), typeof(WalkthroughBaseStepItemTemplate), default(RightButtonTtype));

        public static readonly BindableProperty OnCloseCommandProperty =
            BindableProperty.Create(nameof(OnCloseCommand), typeof(ICommand), typeof(WalkthroughBaseStepItemTemplate), null);

        /// <summary>
        /// Set on the first attach and never reset. ItemInitialized therefore fires at most once
        /// per instance, even across repeated attach and detach cycles.
        /// </summary>
        bool _initialized;

        public event EventHandler ItemInitialized;
        public event EventHandler ItemAppearing;
        public event EventHandler ItemDisappearing;

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string IconText
        {
            get => (string)GetValue(IconTextProperty);
            set => SetValue(IconTextProperty, value);
        }

        public Color IconColor
        {
            get => (Color)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }

        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        public ImageSource StepBackgroundImage
        {
            get => (ImageSource)GetValue(StepBackgroundImageProperty);
            set => SetValue(StepBackgroundImageProperty, value);
        }

        public RightButtonTtype RightIcon
        {
            get => (RightButtonTtype)GetValue(RightIconProperty);
            set => SetValue(RightIconProperty, value);
        }

        public ICommand OnCloseCommand
        {
            get => (ICommand)GetValue(OnCloseCommandProperty);
            set => SetValue(OnCloseCommandProperty, value);
        }

        /// <summary>
        /// Runs each time Parent changes. Trace: first attach raises ItemInitialized, then
        /// ItemAppearing; detach raises ItemDisappearing; a later reattach raises only
        /// ItemAppearing. A detach that comes before any attach raises nothing, because
        /// _initialized is still false.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null)
            {
                if (!_initialized)
                {
                    // The flag is set before the event is raised. If a handler re-parents the view
                    // and so re-enters this method, ItemInitialized is not raised a second time.
                    _initialized = true;
                    ItemInitialized?.Invoke(this, EventArgs.Empty);
                }
                // On the first attach this follows ItemInitialized, so ItemAppearing handlers run
                // after whatever setup the initialization handlers do.
                ItemAppearing?.Invoke(this, EventArgs.Empty);
            }
            else if (_initialized)
            {
                ItemDisappearing?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
