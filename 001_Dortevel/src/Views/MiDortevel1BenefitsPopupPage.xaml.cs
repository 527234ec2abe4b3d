/*
 * Popup page that closes itself when tapped, routing the tap through a private Action delegate
 * that the constructor wires to the close handler.
 */
using System;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MiDortevel1BenefitsPopupPage : PopupPage
	{
        private Action Close;

        public MiDortevel1BenefitsPopupPage()
		{
			InitializeComponent ();
            // Without this subscription, Close stays null and taps do nothing.
            this.Close += this.Hanlde_Close;
		}

        private async void Hanlde_Close()
        {
            // Pops the topmost popup, with animation, off the current Shell's navigation stack.
            await Shell.Current.Navigation.PopPopupAsync(true);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            this.Close?.Invoke();
        }

    }
}
