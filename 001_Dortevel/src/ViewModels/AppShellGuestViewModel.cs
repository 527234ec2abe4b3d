/*
 * Runs the guest menu's options, which arrive as strings. Option "1" logs out. Option "2" logs
 * out, waits half a second and then pushes the registration page on the current shell. Any other
 * string does nothing. The command is created on first read and reused after that.
 */
using System.Threading.Tasks;
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Services;
using Dortevel.Views.Login;
using Xamarin.Forms;

namespace Dortevel.ViewModels
{
	public class AppShellGuestViewModel
	{
        #region Commands

        Command _menuCommand;

        public AppShellGuestViewModel()
		{
		}

        public Command MenuCommand
        {
            get { return _menuCommand ?? (_menuCommand = new Command<string>(ExecuteMenuCommand)); }
        }
        #endregion

        async void ExecuteMenuCommand(string option)
        {
            if(option == "1")
            {
               await App.LogOut();
            }
            else if(option == "2")
            {
                await App.LogOut();
                await Task.Delay(System.TimeSpan.FromSeconds(0.5));
                await Shell.Current.Navigation.PushAsync(new RegisterPage());
            }
        }
    }
}
