/*
 * Shows a popup page that closes when tapped: the tap handler raises the Close delegate, which the
 * constructor wires to a handler that pops the topmost popup through the current Shell's
 * navigation.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Membership
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MembershipGiftsPopupPage : PopupPage
    {

        Action Close;

        public MembershipGiftsPopupPage()
        {
            InitializeComponent();
            Close += Hanlde_Close;
           
        }

        async void Hanlde_Close()
        {
            // PopPopupAsync removes the last popup on the stack, which is this page only while no
            // other popup sits above it.
            await Xamarin.Forms.Shell.Current.Navigation.PopPopupAsync();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            this.Close?.Invoke();
        }
    }
}
