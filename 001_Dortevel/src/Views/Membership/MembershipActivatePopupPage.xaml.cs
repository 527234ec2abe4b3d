/*
 * Shows a popup page bound to an optional membership view model: one tap dismisses it through the
 * Close delegate, and two other taps open the terms or privacy text page as a modal before the
 * popup is removed.
 */
using Dortevel.Resx;
using Dortevel.ViewModels.Membership;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Membership
{
    public partial class MembershipActivatePopupPage : PopupPage
    {
        private Action Close;

        private MembershipViewModel _viewModel;

        public MembershipActivatePopupPage (MembershipViewModel viewModel = null)
        {
            InitializeComponent ();
            // Close is only set here, so the popup can be dismissed only after the constructor has
            // run.
            Close += Hanlde_Close;
            // viewModel defaults to null, which leaves BindingContext empty and passes null on to
            // the terms pages.
            BindingContext = _viewModel = viewModel;
        }

        async void Hanlde_Close()
        {
            await Shell.Current.Navigation.PopPopupAsync();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Close?.Invoke();
        }

        async void TerminosTapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // The modal page is pushed first, and the popup is removed only after that push
            // finishes.
            await Navigation.PushModalAsync(new MembershipTermsAndConditionsPage(ConfigTextType.Terms, _viewModel, true));
            await Shell.Current.Navigation.PopPopupAsync();
        }

        async void AvisoTapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            await Navigation.PushModalAsync(new MembershipTermsAndConditionsPage(ConfigTextType.Privacy, _viewModel, true));
            await Shell.Current.Navigation.PopPopupAsync();
        }
    }
}
