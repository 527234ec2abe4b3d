/*
 * Builds the master-detail home page from its XAML layout and hides its navigation bar.
 */
using Dortevel.Views.Navigation;
using Dortevel.Views.Offerts;
using Xamarin.Forms;

namespace Dortevel.Views.Home
{
    public partial class HomeMasterPage : MasterDetailPage
    {
        public HomeMasterPage()
        {
            InitializeComponent();

            // This attached property only takes effect when the page is shown inside a
            // NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
