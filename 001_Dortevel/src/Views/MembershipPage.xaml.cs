/*
 * Code-behind for a membership page: it marks the Home tab as selected, binds a new membership
 * view model, and on each appearance logs an analytics event and passes the appearance on to that
 * view model.
 */
using Dortevel.Model;
using Dortevel.Services;
using Dortevel.ViewModels.Membership;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views
{
    public partial class MembershipPage : ContentPage
    {
        /// <summary>
        /// Yields null if the binding context is not a MembershipViewModel, so OnAppearing uses a
        /// null-conditional call.
        /// </summary>
        MembershipViewModel ViewModel => BindingContext as MembershipViewModel;

        public MembershipPage()
        {
            App.TabSelected = Tabs.Home;
            InitializeComponent();
            BindingContext = new MembershipViewModel("membresiaInfo", null);
        }

        protected override void OnAppearing()
        {
            FacebookManager.Instance.LogEvent("Pantalla-Membresia");
            // Set again here as well as in the constructor, because the constructor runs once
            // while the page can reappear many times.
            App.TabSelected = Tabs.Home;
            base.OnAppearing();
            ViewModel?.OnAppearing();
        }
    }
}
