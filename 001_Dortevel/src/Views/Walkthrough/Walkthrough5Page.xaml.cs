/*
 * The last walkthrough page binds to itself and offers a command that closes the modal walkthrough
 * and then opens the registration page in the shell.
 */
using System;
using Dortevel.Views.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Walkthrough
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Walkthrough5Page : ContentPage
    {
        private Command _onRegisterComand;

        public Walkthrough5Page()
        {
            InitializeComponent();

            BindingContext = this;
        }

        /// <summary>
        /// Created on first read and cached, so every binding gets the same instance.
        /// </summary>
        public Command OnRegisterCommand => _onRegisterComand ?? (_onRegisterComand = new Command(ExecuteRegisterCommand));

        private async void ExecuteRegisterCommand(object obj)
        {
            // Dismisses the modal without animation before the animated push.
            await Shell.Current.Navigation.PopModalAsync(false);
            await Shell.Current.Navigation.PushAsync(new RegisterPage(), true);
        }
    }
}
