/*
 * Code-behind for the promotions page: it marks the promotions tab as selected, binds a new
 * PromotionsViewModel, scrolls down when the view model raises ScrollToEnd, and logs a screen view
 * on each appearance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dortevel.ViewModels;
using Dortevel.Views.Login;
using Dortevel.Model;
using Dortevel.Effects;
using Dortevel.Services;

namespace Dortevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PromotionsPage : ContentPage
    {
        public PromotionsPage()
        {
            App.TabSelected = Tabs.Promotions;

            InitializeComponent();
            BindingContext = new PromotionsViewModel();

            (BindingContext as PromotionsViewModel).ScrollToEnd += ScrollToEnd;
        }

        void ScrollToEnd()
        {
            // The animated scroll is not awaited, so this returns before scrolling finishes.
            scroll.ScrollToAsync(bottomElement, ScrollToPosition.MakeVisible, true);
        }


        protected override void OnAppearing()
        {
            // Set again here because the constructor runs once, but the page can reappear later.
            App.TabSelected = Tabs.Promotions;

            base.OnAppearing();
            (BindingContext as PromotionsViewModel).OnAppearing();

            FacebookManager.Instance.LogEvent("Pantalla-Promociones");
        }
    }
}
