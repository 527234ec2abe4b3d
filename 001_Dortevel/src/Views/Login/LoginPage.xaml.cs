/*
 * Code-behind for the login page that forwards appearing and disappearing events to its
 * LoginViewModel, opens the change-password page once when a stored reset flag is set, and
 * swallows back presses.
 */
using System;
using Dortevel.ViewModels.Login;
using Dortevel.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as LoginViewModel).OnDisappearing();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as LoginViewModel).OnAppearing();
            if(AppSettings.GetBoleanProperty("ResetPassword"))
            {
                // The flag is cleared before navigating, so OnAppearing firing again when the user
                // returns does not push the page twice.
                AppSettings.SetBoleanProperty("ResetPassword", false);
                await Shell.Current.Navigation.PushAsync(new CodeChangePasswordPage());
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // to disable back button
            return true;
        }
    }
}
