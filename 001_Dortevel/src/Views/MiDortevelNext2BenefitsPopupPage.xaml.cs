/*
 * Closes this popup page on a tap by invoking a delegate, wired in the constructor, that pops the
 * current popup from Shell navigation.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;

namespace Dortevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MiDortevelNext2BenefitsPopupPage
    {
        Action Close = null;

        public MiDortevelNext2BenefitsPopupPage()
        {
            InitializeComponent();

            Close += Hanlde_Close;
        }

        async void Hanlde_Close()
        {
            await Shell.Current.Navigation.PopPopupAsync(true);
        }

        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            // The null-conditional invoke skips the pop if Close has been cleared.
            Close?.Invoke();
        }
    }
}
