/*
 * A membership popup page whose tap handler dismisses it by invoking a Close delegate that pops
 * the popup from the current Shell navigation.
 */
using System;
using Dortevel.ViewModels.Membership;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Membership
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MembershipCancelPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Yields null when the binding context is not a MembershipViewModel, including when the
        /// constructor received null.
        /// </summary>
        MembershipViewModel ViewModel => BindingContext as MembershipViewModel;

        private Action Close { get; set; }

        public MembershipCancelPopupPage(MembershipViewModel viewModel = null)
        {
            InitializeComponent();
            Close += Hanlde_Close;
            BindingContext = viewModel;
        }

        private async void Hanlde_Close()
        {
            // Async void, so exceptions from the pop are not observed by the caller.
            await Shell.Current.Navigation.PopPopupAsync ();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Close?.Invoke();
        }
    }
}
