/*
 * Shows one promotion's details through a view model built from it, and scrolls the page down to
 * its bottom element whenever that view model raises ScrollToEnd.
 */
using Dortevel.Model;
using Dortevel.ViewModels;
using Dortevel.ViewModels.Promotion;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Promotion
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PromotionDetailsPage : ContentPage
    {
        public PromotionDetailsPage(Dortevel.Model.Promotion p)
        {
            App.TabSelected = Tabs.Promotions;
            InitializeComponent();
            this.BindingContext = new PromotionDetailsViewModel(p);
            (this.BindingContext as PromotionDetailsViewModel).ScrollToEnd += ScrollToEnd;
        }

        void ScrollToEnd()
        {
            // Animates the scroll just far enough to bring bottomElement into view.
            scroll.ScrollToAsync(bottomElement, ScrollToPosition.MakeVisible, true);
        }
    }
}
