/*
 * Master/detail page whose layout and content come entirely from its XAML markup, loaded by the
 * constructor.
 */
using Dortevel.Views.Navigation;
using Dortevel.Views.Offerts;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Dortevel.Home
{
  public partial class HomeMasterInvitePage : MasterDetailPage
  {
    public HomeMasterInvitePage()
    {
      this.InitializeComponent();
    }
  }
}
