/*
 * A popup page that closes itself: a tap on its gesture recognizer invokes the Close delegate,
 * which pops the topmost popup from the current Shell's navigation.
 */
using System;
using Dortevel.Resx;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MiBellerixBenefitsPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        Action Close;
        public MiBellerixBenefitsPopupPage()
        {
            InitializeComponent();
            // Subscribed once in the constructor, so each tap runs Hanlde_Close exactly once.
            Close += Hanlde_Close;
        }

        async void Hanlde_Close()
        {
            await Shell.Current.Navigation.PopPopupAsync();
        }

        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            Close?.Invoke();
        }
    }
}
