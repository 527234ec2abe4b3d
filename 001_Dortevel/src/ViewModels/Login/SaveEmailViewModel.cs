using System.Threading.Tasks;
using Dortevel.Helpers;
using Xamarin.Forms;
using SessionManager = LanbeLia.Services.SessionManager;

namespace Dortevel.ViewModels.Login
{
    /// <summary>
    /// Completes the account after a Google or Facebook sign-in that the server doesn't know yet
    /// (LoginViewModel opens SaveEmailPage when /loginOAuth asks for more data). The account data
    /// of the registration screen is sent with the Firebase token stored at sign-in; on success the
    /// user is signed in as after any other sign-in.
    /// </summary>
    public class SaveEmailViewModel : RegisterViewModel
    {
        /// <summary>
        /// Blank name and last name take the display name the sign-in provider gave.
        /// </summary>
        public SaveEmailViewModel(string name, string lastname, string picture, bool fromfacebook)
        {
            PageName = "Completa tus datos";
            Name = string.IsNullOrWhiteSpace(name) && string.IsNullOrWhiteSpace(lastname) ? AppMobileSettings.FirebaseDisplayName : name;
            FirstLastName = lastname;
        }

        protected override string AlertTitle => "Completa tus datos";

        protected override Task<bool> CanSend()
        {
            return CanSendAccountData();
        }

        protected override async Task SendAsync()
        {
            IsBusy = true;
            var response = await SessionManager.Instance.LoginOAuthExtra(AppMobileSettings.IdTokenFirebase, Name.Trim(), FirstLastName.Trim(), LastName?.Trim() ?? "", BirthDateString, GenderString);
            IsBusy = false;

            if (response.IsSuccess)
            {
                App.SaveLoginInfo(response);
                await App.LogIn();
                return;
            }

            if (!string.IsNullOrWhiteSpace(response.ErrorResponse?.Message))
            {
                await Application.Current.MainPage.DisplayAlert(AlertTitle, response.ErrorResponse.Message, "Ok");
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(AlertTitle, "Error al iniciar sesión en el servidor, code : 004", "Ok");
            }
        }
    }
}
