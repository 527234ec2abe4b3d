/*
 * Shows membership terms through a MembershipTermsAndConditionsViewModel built from the
 * constructor's text type, optional membership view model and popup flag, and logs a screen event
 * through FacebookManager whenever the page appears.
 */
using Dortevel.Resx;
using Dortevel.ViewModels.Membership;
using Dortevel.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Membership
{
    public partial class MembershipTermsAndConditionsPage : ContentPage
	{
        public MembershipTermsAndConditionsPage(ConfigTextType type, 
                                                MembershipViewModel viewModel = null,
                                                bool fromPopup = false)
		{
			InitializeComponent ();
            BindingContext = new MembershipTermsAndConditionsViewModel(type,
                                                                       viewModel,
                                                                       fromPopup);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing runs each time the page becomes visible, not once per construction, so
            // coming back to this page logs the event again.
            FacebookManager.Instance.LogEvent("Pantalla-MembresiaTerminos");
        }
    }
}
