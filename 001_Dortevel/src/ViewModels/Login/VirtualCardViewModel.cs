using System.Windows.Input;
using Dortevel.ViewModels.Base;
using Dortevel.Views.Login;
using Xamarin.Forms;

namespace Dortevel.ViewModels.Login
{
    /// <summary>
    /// Backs VirtualCardPage ("Obtén tu tarjeta virtual"): "REGISTRARME" opens the registration
    /// page, "INICIA SESIÓN" goes to the login screen.
    /// </summary>
    public class VirtualCardViewModel : BaseViewModel
    {
        ICommand _onRegisterCommand;
        ICommand _onLoginCommand;

        public VirtualCardViewModel()
        {
            PageName = "Tarjeta Virtual";
        }

        public ICommand OnRegisterCommand => _onRegisterCommand ?? (_onRegisterCommand = new Command(async () =>
            await Shell.Current.Navigation.PushAsync(new RegisterPage(), true)));

        public ICommand OnLoginCommand => _onLoginCommand ?? (_onLoginCommand = new Command(async () =>
            await Shell.Current.GoToAsync("//login", true)));
    }
}
