using Dortevel.Model;
using Dortevel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views
{
    /// <summary>
    /// The "settings" route: FAQ, help desk e-mail, terms, privacy, log out and account removal,
    /// all from SettingsViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            App.TabSelected = Tabs.Settings;
            InitializeComponent();
            BindingContext = new SettingsViewModel();
        }

        protected override void OnAppearing()
        {
            App.TabSelected = Tabs.Settings;
            base.OnAppearing();
            (BindingContext as SettingsViewModel)?.OnAppearing();
        }
    }
}
