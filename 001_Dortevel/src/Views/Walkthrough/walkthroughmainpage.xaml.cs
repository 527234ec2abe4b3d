/*
 * Builds the walkthrough page, binds it to a view model given the optional close callback, and
 * recolors the navigation bar text.
 */
using System;
using Dortevel.ViewModels;
using UXDivers.Artina.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Dortevel.Views.Walkthrough
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalkthroughMainPage : ContentPage
    {
        public WalkthroughMainPage(Action CallOnClose = null)
        {
            InitializeComponent();
            BindingContext = new WtViewModel(CallOnClose);

            // Sets the bar color on the app's current main page rather than this page, so MainPage
            // must already be set when this constructor runs.
            Application.Current.MainPage.SetValue(NavigationPage.BarTextColorProperty, Color.FromHex("#52CEE6"));

        }
    }
}
