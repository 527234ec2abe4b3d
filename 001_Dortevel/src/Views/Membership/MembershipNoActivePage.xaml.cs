/*
 * Marks the Home tab as selected, builds the page and binds a fresh MembershipViewModel; each
 * appearance logs a screen event, reselects Home and forwards to the view model.
 */
using Dortevel.Services;
using Dortevel.Views.Login;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Dortevel.ViewModels.Membership;
using Dortevel.Resx;

namespace Dortevel.Views.Membership
{
    public partial class MembershipNoActivePage : ContentPage
	{
        /// <summary>
        /// Null whenever BindingContext is not a MembershipViewModel, which is why OnAppearing
        /// calls it with ?.
        /// </summary>
        MembershipViewModel ViewModel => BindingContext as MembershipViewModel;
        public MembershipNoActivePage()
        {
            App.TabSelected = Model.Tabs.Home;
            InitializeComponent();
            BindingContext = new Dortevel.ViewModels.Membership.MembershipViewModel("", null);
        }

        protected override void OnAppearing()
        {
            FacebookManager.Instance.LogEvent("Pantalla-MembresiaNoActiva");
            // The constructor runs only once, so Home is reselected on every appearance.
            App.TabSelected = Model.Tabs.Home;
			base.OnAppearing();

		

            ViewModel?.OnAppearing();
        }
    }
}
