/*
 * Shows a popup whose binding context is a LevelChangeViewModel built from the given level; a tap
 * on its gesture recognizer invokes the Close delegate, which pops the topmost popup from the
 * current Shell's navigation.
 */
using Dortevel.Enums;
using Dortevel.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.MiDortevel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LevelChangePopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        Action Close;

        public LevelChangePopupPage(MiDortevelLevel userState)
        {
            InitializeComponent();
            this.BindingContext = new LevelChangeViewModel(userState);
            // Without this subscription Close stays null and taps do nothing.
            Close += Hanlde_Close;
        }

        private async void Hanlde_Close()
        {
            await Shell.Current.Navigation.PopPopupAsync();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Close?.Invoke();
        }
    }
}
