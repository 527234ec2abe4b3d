/*
 * Popup page that closes itself on a tap: the tap handler invokes a private Action delegate, which
 * pops the topmost popup from the current Shell navigation with animation.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Dortevel.Views
{
    public partial class MiDortevel3BenefitsPopupPage : PopupPage
    {
        Action Close;

        public MiDortevel3BenefitsPopupPage()
        {
            InitializeComponent();

            // The constructor wires up the close handler, so every tap after construction
            // dismisses the popup.
            Close += Hanlde_Close;
        }

        async void Hanlde_Close()
        {
            await Shell.Current.Navigation.PopPopupAsync(true);
        }

		void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			Close?.Invoke();
		}
    }
}
