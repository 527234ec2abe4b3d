/*
 * Binds a shared membership view model in its edit-payment-method mode and reloads that model's
 * data on pull-to-refresh and on each appearance after the first. The constructor starts the first
 * load, and isActive limits pull-to-refresh reloads to when the page is shown.
 */
using System;
using Dortevel.ViewModels.Membership;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Membership
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MembershipEditMetodoPage : ContentPage
    {
		MembershipViewModel _viewModel;
        
        bool refreshPage;
        private bool isActive;

        public MembershipEditMetodoPage(MembershipViewModel membershipViewModel)
        {
            InitializeComponent();
            this.BindingContext = _viewModel = membershipViewModel;
            _viewModel.PageType = "editMetodoPago";
            _viewModel.LoadDataAsyncCommand();
        }
        async void refresgPage()
        {
            // Drops the cached card response before reloading, and clears IsRefreshing only once
            // the load completes.
            _viewModel._membershipCardResponse = null;
            await _viewModel.LoadDataAsync(false);
            _viewModel.IsRefreshing = false;
        }

        protected override void OnAppearing()
        {
            isActive = true;
            base.OnAppearing();
            // The first appearance skips reloading because the constructor already started a load.
            if (refreshPage)
                refresgPage();
            refreshPage = true;
        }

        protected override void OnDisappearing()
        {
            isActive = false;
            base.OnDisappearing();
        }

        void RefreshView_Refreshing(System.Object sender, System.EventArgs e)
        {
            // Refresh events that arrive while the page is off screen are ignored.
            if (this.isActive)
                refresgPage();
        }
    }
}
