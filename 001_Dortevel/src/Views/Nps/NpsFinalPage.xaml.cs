/*
 * Page code-behind that relays each appearance to its bound view model's OnAppearing.
 */
using Dortevel.ViewModels.Nps;
using Xamarin.Forms;

namespace Dortevel.Views.Nps
{
    public partial class NpsFinalPage : ContentPage
    {
        public NpsFinalPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel.OnAppearing();
        }
        /// <summary>
        /// Yields null unless BindingContext is a BaseViewModel, so set one before the page
        /// appears.
        /// </summary>
        private ViewModels.Base.BaseViewModel ViewModel => BindingContext as ViewModels.Base.BaseViewModel;
    }
}
