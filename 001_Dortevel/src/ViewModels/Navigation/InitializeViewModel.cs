using System.Threading.Tasks;
using Dortevel.ViewModels.Base;
using Dortevel.Views.Login;
using Xamarin.Forms;

namespace Dortevel.ViewModels.Navigation
{
    /// <summary>
    /// Backs InitializePage, the start page of the older navigation. When the page first appears
    /// it sends the user to the page it was created for; pages that sign the user out call
    /// Navigate(PageNavigation.Login) on it to start over from the login screen.
    /// </summary>
    public class InitializeViewModel : BaseViewModel
    {
        readonly PageNavigation _navigation;
        bool _started;

        public InitializeViewModel(PageNavigation navigation)
        {
            _navigation = navigation;
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();
            if (_started)
            {
                return;
            }
            _started = true;
            await Navigate(_navigation);
        }

        /// <summary>
        /// Login and Register both open the login screen, where registration starts; Reset opens
        /// the change-password-with-code page over it; Home and Invite open the home tab as a
        /// member or as a guest.
        /// </summary>
        public async Task Navigate(PageNavigation navigation)
        {
            switch (navigation)
            {
                case PageNavigation.Home:
                    await App.LogIn();
                    break;
                case PageNavigation.Invite:
                    await App.LogInAsGuest();
                    break;
                case PageNavigation.Reset:
                    await GoToLogin();
                    await Shell.Current.Navigation.PushAsync(new CodeChangePasswordPage(), true);
                    break;
                default:
                    await GoToLogin();
                    break;
            }
        }

        static async Task GoToLogin()
        {
            if (!(Application.Current.MainPage is Shell))
            {
                Application.Current.MainPage = new AppShell();
            }
            Shell.Current.FlyoutBehavior = FlyoutBehavior.Disabled;
            await Shell.Current.GoToAsync("//login", true);
        }
    }
}
