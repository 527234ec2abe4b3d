/*
 * Shows the virtual card screen, binding its XAML to a fresh view model and hiding navigation
 * chrome.
 */
using Dortevel.ViewModels.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VirtualCardPage : ContentPage
    {
        public VirtualCardPage()
        {
            InitializeComponent();
            BindingContext = new VirtualCardViewModel();

            // These attached properties only affect the page when it is shown inside a
            // NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
