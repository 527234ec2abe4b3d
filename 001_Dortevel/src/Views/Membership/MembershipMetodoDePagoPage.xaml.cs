/*
 * Shows the membership payment-method screen, bound to a MembershipViewModel built with
 * "metodoPago" and the page's reload callback. The page reloads data each time it reappears after
 * the first time, and on pull-to-refresh while it is visible.
 */
using System;
using Dortevel.ViewModels.Membership;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Membership
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MembershipMetodoDePagoPage : ContentPage
    {
        private MembershipViewModel _viewModel { get { return BindingContext as MembershipViewModel; } }

        /// <summary>
        /// False on the first OnAppearing, so only later returns trigger a reload.
        /// </summary>
        private bool refreshPage = false;
        private bool isActive = false;

        public MembershipMetodoDePagoPage()
        {
            InitializeComponent();
            BindingContext = new MembershipViewModel("metodoPago", refresgPage);
        }

        /// <summary>
        /// Clears the cached card response before loading, then ends the refresh indicator; async
        /// void, so callers don't wait for it.
        /// </summary>
        private async void refresgPage()
        {
            _viewModel._membershipCardResponse = null;
            await _viewModel.LoadDataAsync(false);
            _viewModel.IsRefreshing = false;
        }

        protected override void OnAppearing()
        {
            isActive = true;
            base.OnAppearing();
            if (refreshPage) refresgPage();
            refreshPage = true;
        }

        protected override void OnDisappearing()
        {
            isActive = false;
            base.OnDisappearing();
        }

        private void RefreshView_Refreshing(object sender, EventArgs e)
        {
            // Pull-to-refresh is ignored while the page is hidden.
            if (isActive) refresgPage();
        }
    }
}
