/*
 * Code-behind that flags the NPS flow as open in app settings, resets the star choice to zero, and
 * passes appearing and back-button events to its view model.
 */
using Dortevel.Helpers;
using Dortevel.ViewModels.Nps;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Nps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NpsStartPage : ContentPage
    {

        /// <summary>
        /// Null unless BindingContext is an NpsStarViewModel, which both overrides below need.
        /// </summary>
        NpsStarViewModel ViewModel => BindingContext as NpsStarViewModel;

        public NpsStartPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Both settings are written before the view model's OnAppearing runs.
            AppMobileSettings.IsOpenNPS = true;
            AppMobileSettings.StarOpcion = 0;
            ViewModel.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // The base result is still returned, so default back handling is kept.
            ViewModel.OnBackCommand.Execute(null);
            return base.OnBackButtonPressed();
        }
    }
}
