using Dortevel.Helpers;
using Dortevel.Views;
using Dortevel.Views.Membership;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel
{
    /// <summary>
    /// The member shell: the login route and the routes of the tab bar and the menu. The
    /// membership item is shown only when the app config says so (ShowMembership).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
            App.AppNavigation = Navigation;
            UpdateBinding();
        }

        /// <summary>
        /// Reads ShowMembership again, e.g. before the menu opens.
        /// </summary>
        public void UpdateBinding()
        {
            SetFlyoutItemIsVisible(MembershipItem, AppMobileSettings.ShowMembership);
        }

        /// <summary>
        /// Reads the membership status from the server, then opens MembershipPage for an active
        /// member and MembershipNoActivePage otherwise; closeMenu also closes the flyout.
        /// </summary>
        public async void Membership(bool closeMenu)
        {
            if (closeMenu)
                FlyoutIsPresented = false;
            await App.CheckMembershipStatus();
            Page page = AppMobileSettings.IsUserMembershipActive ? (Page)new MembershipPage() : new MembershipNoActivePage();
            await Current.Navigation.PushAsync(page);
        }

        private void MembershipItem_Clicked(object sender, System.EventArgs e)
        {
            Membership(true);
        }
    }
}
