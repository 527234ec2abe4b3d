/*
 * Shows a XAML page bound to its own new view model that ignores the device back button.
 */
using Dortevel.ViewModels.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Login {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CodeChangePasswordPage : ContentPage {
        public CodeChangePasswordPage() {
            InitializeComponent();

            BindingContext = new CodeChangePasswordViewModel();
        }

        protected override bool OnBackButtonPressed() {
            // Returning true marks the back press as handled, so the page stays open instead of
            // navigating back.
            return true;
        }
    }
}
