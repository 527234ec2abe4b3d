using Dortevel.ViewModels.Membership;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Membership
{
    /// <summary>
    /// Card entry of the membership: activation (charge and subscription) or a card change,
    /// as the shared view model's PageType says. App.Load3DSecureRedirect looks for this page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MembershipPayPage : ContentPage
    {
        public MembershipPayPage(MembershipViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }
    }
}
