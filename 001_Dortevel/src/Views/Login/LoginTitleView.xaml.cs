/*
 * A title bar view for login pages that exposes bindable settings: whether to show a logo, which
 * left and right buttons to use, and three commands. The widths of the two side columns, Column0
 * and Column2, are worked out from the two button settings. The OnPropertyChanged override raises
 * change notices for both column widths whenever either button setting changes, so anything bound
 * to them reads the new width. The click handlers act on Shell.Current: one closes the top modal
 * page, the other refreshes the shell's bindings and opens the flyout.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Windows.Input;
using System.Runtime.CompilerServices;

namespace Dortevel.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginTitleView : ContentView
    {
        /// <summary>
        /// Defaults to true, so the logo shows unless a page sets it to false.
        /// </summary>
        public static readonly BindableProperty ShowLogoProperty =
            BindableProperty.Create("ShowLogo",
                typeof(bool),
                typeof(LoginTitleView),
                true,
                defaultBindingMode: BindingMode.OneWay, propertyChanged: null);

        /// <summary>
        /// Defaults to None; if RightButton is also None, both side columns shrink to zero width.
        /// </summary>
        public static readonly BindableProperty LeftButtonProperty =
            BindableProperty.Create("LeftButton",
                typeof(LeftButtonTtype),
                typeof(LoginTitleView),
                defaultValue: LeftButtonTtype.None, defaultBindingMode: BindingMode.OneWay, propertyChanged: null);

        public static readonly BindableProperty RightButtonProperty =
            BindableProperty.Create("RightButton",
                typeof(RightButtonTtype),
                typeof(LoginTitleView),
                defaultValue: RightButtonTtype.None, defaultBindingMode: BindingMode.OneWay, propertyChanged: null);

        /// <summary>
        /// The three command properties default to null and bind one way, from the source into this
        /// view.
        /// </summary>
        public static readonly BindableProperty OnBackButtonPressedProperty =
            BindableProperty.Create("OnBackButtonPressed",
                typeof(ICommand),
                typeof(LoginTitleView),
                null,
                defaultBindingMode: BindingMode.OneWay, propertyChanged: null);

        public static readonly BindableProperty OnMenuButtonPressedProperty =
            BindableProperty.Create("OnMenuButtonPressed",
                typeof(ICommand),
                typeof(LoginTitleView),
                null,
                defaultBindingMode: BindingMode.OneWay, propertyChanged: null);

        public static readonly BindableProperty OnCloseButtonPressedProperty =
            BindableProperty.Create("OnCloseButtonPressed",
                typeof(ICommand),
                typeof(LoginTitleView),
                null,
                defaultBindingMode: BindingMode.OneWay, propertyChanged: null);

        public LoginTitleView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Example: LeftButton None and RightButton None gives 0; any other value on either side
        /// gives 50. Column2 uses the same test, so the two side columns always have equal width.
        /// </summary>
        public GridLength Column0
        {
            get
            {
                if (LeftButton == LeftButtonTtype.None && RightButton == RightButtonTtype.None)
                {
                    return new GridLength(0);
                }
                return new GridLength(50);
            }
        }

        public GridLength Column2
        {
            get
            {
                if (LeftButton == LeftButtonTtype.None && RightButton == RightButtonTtype.None)
                {
                    return new GridLength(0);
                }
                return new GridLength(50);
            }
        }

        public bool ShowLogo
        {
            get { return (bool)GetValue(ShowLogoProperty); }
            set { SetValue(ShowLogoProperty, value); }
        }

        public LeftButtonTtype LeftButton
        {
            get { return (LeftButtonTtype)GetValue(LeftButtonProperty); }
            set { SetValue(LeftButtonProperty, value); }
        }

        public RightButtonTtype RightButton
        {
            get { return (RightButtonTtype)GetValue(RightButtonProperty); }
            set { SetValue(RightButtonProperty, value); }
        }

        public ICommand OnBackButtonPressed
        {
            get { return (ICommand)GetValue(OnBackButtonPressedProperty); }
            set { SetValue(OnBackButtonPressedProperty, value); }
        }

        public ICommand OnMenuButtonPressed
        {
            get { return (ICommand)GetValue(OnMenuButtonPressedProperty); }
            set { SetValue(OnMenuButtonPressedProperty, value); }
        }

        public ICommand OnCloseButtonPressed
        {
            get { return (ICommand)GetValue(OnCloseButtonPressedProperty); }
            set { SetValue(OnCloseButtonPressedProperty, value); }
        }

        /// <summary>
        /// Column0 and Column2 are plain computed properties, so nothing else reports when they
        /// change. The nested calls pass "Column0" and "Column2", which match neither button
        /// property name, so they do not recurse further.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // PropertyName is "LeftButton", the name registered above, which CallerMemberName or
            // SetValue passes in.
            if (propertyName == LeftButtonProperty.PropertyName)
            {
                OnPropertyChanged(nameof(Column0));
                OnPropertyChanged(nameof(Column2));
            }
            if (propertyName == RightButtonProperty.PropertyName)
            {
                OnPropertyChanged(nameof(Column0));
                OnPropertyChanged(nameof(Column2));
            }
        }


        /// <summary>
        /// Removes the top modal page from the current shell's navigation stack; as an async void
        /// handler, any error it throws is not returned to the caller that raised the event.
        /// </summary>
        async void ImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            await Shell.Current.Navigation.PopModalAsync();
        }

        /// <summary>
        /// UpdateBinding runs only when the current shell is an AppShell; the null-conditional
        /// skips it otherwise, but the flyout still opens.
        /// </summary>
        void MenuButton_Clicked(System.Object sender, System.EventArgs e)
        {
            (Shell.Current as AppShell)?.UpdateBinding();
            Shell.Current.FlyoutIsPresented = true;
        }
    }
}
