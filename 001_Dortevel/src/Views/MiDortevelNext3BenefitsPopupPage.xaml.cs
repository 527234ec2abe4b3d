/*
 * Popup page that closes itself when tapped: the tap handler invokes the Close delegate, which
 * pops the topmost popup from the current Shell's navigation.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MiDortevelNext3BenefitsPopupPage : PopupPage
    {
        private System.Action Close;
        public MiDortevelNext3BenefitsPopupPage()
        {
            InitializeComponent();

            Close += Hanlde_Close;
        }

        private async void Hanlde_Close()
        {
            // Passing true animates the dismissal.
            await Shell.Current.Navigation.PopPopupAsync(true);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Close?.Invoke();
        }
    }
}
