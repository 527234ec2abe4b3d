/*
 * Shows the privacy content through a PrivacyViewModel, passing the caller's showTab flag straight
 * to it.
 */
using Dortevel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPage : ContentPage
    {
        public PrivacyPage(bool showTab)
        {
            InitializeComponent();
            BindingContext = new PrivacyViewModel(showTab);
        }
    }
}
