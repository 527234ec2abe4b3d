/*
 * Confirmation popup that closes on either button and runs the caller's callback only when Remove
 * is tapped.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RemoveAccountPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        Action _removeAccount;
        public RemoveAccountPopupPage(Action removeAccount)
        {
            InitializeComponent();
            _removeAccount = removeAccount;
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }

        async void RemoveAccount_Clicked(object sender, EventArgs e)
        {
            // The popup is closed before the callback runs, so the action happens after this page
            // leaves the popup stack; with a null callback it just closes.
            await Navigation.PopPopupAsync();
            _removeAccount?.Invoke();
        }
    }
}
