using Dortevel.Functions;
using Dortevel.Models.Api.Api;
using Dortevel.Models.Api.Responses;
using Dortevel.Views.Cards;
using Dortevel.Views.Discounts;
using Dortevel.Views.Navigation;
using Dortevel.Views.Offerts;
using Dortevel.Views.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Dortevel.Home
{
  public partial class HomeMasterInvitePage : MasterDetailPage
  {
    /// <summary>
    /// The XAML builds the side menu and the offers start page, each inside its own NavigationPage.
    /// </summary>
    public HomeMasterInvitePage()
    {
      this.InitializeComponent();
    }
  }
}
