/*
 * Hosts the registration form: it makes its own RegisterViewModel and forwards each appearance to
 * the view model's OnAppearing after the base handling.
 */
using Dortevel.ViewModels.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPage
    {
        public RegisterPage()
        {
            InitializeComponent();
            BindingContext = new RegisterViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as RegisterViewModel)?.OnAppearing();
        }
    }
}
