/*
 * Binds the page to a SaveEmailViewModel built from the caller's name, last name, picture and
 * Facebook flag, or from empty strings and false.
 */
using Dortevel.ViewModels.Login;
using Xamarin.Forms;

namespace Dortevel
{
    public partial class SaveEmailPage : ContentPage
    {
        public SaveEmailPage()
        {
            InitializeComponent();
            BindingContext = new SaveEmailViewModel("", "", "", false);

        }

        public SaveEmailPage(string name, string lastname, string picture, bool fromfacebook)
        {
            InitializeComponent();
            BindingContext = new SaveEmailViewModel(name, lastname, picture, fromfacebook);

            // Only this constructor hides the navigation bar; the parameterless one leaves it
            // shown.
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// The view model's OnAppearing runs only when BindingContext is a RegisterViewModel;
        /// otherwise the null-conditional call does nothing.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as RegisterViewModel)?.OnAppearing();
        }
    }
}
