/*
 * View model for the password recovery or account reset screen: it holds the typed email, checks
 * it with alerts, and sends it through SessionManager.Instance.RecoverPassword when internet is
 * available. The RecoverPageOption given to the constructor is used only to choose between two
 * wordings of some alert titles. Commands are built lazily on first access. IsDoingTask blocks
 * overlapping requests, while IsBusy drives the busy indicator. Two other commands go to the code
 * entry page or back to the login route.
 */
using Dortevel.Model.Api;
using System.Threading.Tasks;
using Xamarin.Forms;
using System;
using Dortevel.Helpers;
using Dortevel.Views.Login;
using LanbeLia.Services;

namespace Dortevel.ViewModels.Login
{
    public class RecoverPasswordViewModel : Base.BaseViewModel
    {
        private RecoverPageOption _recoverPageOption;
        public RecoverPasswordViewModel(RecoverPageOption recoverPageOption)
        {
            _recoverPageOption = recoverPageOption;
        }
        public string Email
        {
            get => _email;
            set
            {
                // SetProperty returns true only when the value actually changed. Only then are
                // bound controls told to re-query the recover command.
                if (SetProperty(ref _email, value))
                {
                    OnRecoverPasswordCommand.ChangeCanExecute();
                }
            }
        }
        /// <summary>
        /// Starts empty rather than null, so the blank-email check rejects it until the user types
        /// something.
        /// </summary>
        private string _email = "";

        public bool IsDoingTask
        {
            get => _isDoingTask;
            set
            {
                SetProperty(ref _isDoingTask, value);
            }
        }

        private bool _isDoingTask;
        private Command _onLoginCommand;
        private Command _onRecoverPasswordCommand;
        private Command _onEnterCodeCommand;

        /// <summary>
        /// Each property builds its command once and then returns the same instance. Reading
        /// OnRecoverPasswordCommand from the Email setter creates it if it does not exist yet.
        /// </summary>
        public Command OnLoginCommand => _onLoginCommand ?? (_onLoginCommand = new Command(ExecuteLoginCommand));
        public Command OnRecoverPasswordCommand => _onRecoverPasswordCommand ?? (_onRecoverPasswordCommand = new Command(ExecuteRecoverPasswordCommand));
        public Command OnEnterCodeCommand => _onEnterCodeCommand ?? (_onEnterCodeCommand = new Command(ExecuteEnterCodeCommand));

        private async void ExecuteEnterCodeCommand(object obj)
        {
            await Shell.Current.Navigation.PushAsync(new CodeChangePasswordPage());
        }

        private async void ExecuteLoginCommand(object obj)
        {
            await Shell.Current.GoToAsync("//login");
        }

        /// <summary>
        /// This is not wired to the command as its canExecute. ExecuteRecoverPasswordCommand calls
        /// it directly. A blank email or one rejected by Helper.ValidateEmail shows an alert, with
        /// the helper's own message in the second case, and returns false. The argument is unused.
        /// </summary>
        private async Task<bool> CanExecuteRecoverPassword(object arg)
        {
            if (string.IsNullOrWhiteSpace(Email))
            {
                await Application.Current.MainPage.DisplayAlert(_recoverPageOption == RecoverPageOption.ForgotPassword ? "RECUPERAR CONTRASEÑA" : "REESTABLECER CUENTA", "Falta capturar el correo", "Ok");
                return false;
            }

            if (!Helper.ValidateEmail(Email, out string messageError))
            {
                await Application.Current.MainPage.DisplayAlert(_recoverPageOption == RecoverPageOption.ForgotPassword ? "RECUPERAR CONTRASEÑA" : "REESTABLECER CUENTA", messageError, "Ok");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Steps run in this order: internet check, then email validation, then the IsDoingTask
        /// guard. A second tap while a request is pending still passes validation, then returns at
        /// the guard without sending again.
        /// </summary>
        private async void ExecuteRecoverPasswordCommand(object obj)
        {
            if (!App.IsInternetAvailable)
            {
                await Application.Current.MainPage.DisplayAlert("Internet", "No hay conexión a internet", "Ok");
                return;
            }

            if (await CanExecuteRecoverPassword(null) == true)
            {
                if (IsDoingTask)
                    return;

                try
                {
                    IsDoingTask = true;
                    IsBusy = true;
                    var response = await SessionManager.Instance.RecoverPassword(Email);
                    // IsBusy is cleared here and not in finally, so the indicator hides before any
                    // alert; the catch clears it when RecoverPassword throws.
                    IsBusy = false;

                    if (response.IsSuccess)
                    {
                        await AlertManager.ShowAlert(_recoverPageOption == RecoverPageOption.ForgotPassword ? "¿OLVIDASTE TU CONTRASEÑA?" : "RESTABLECER CUENTA", "LE ENVIAMOS UN CORREO CON LA INFORMACIÓN PARA INGRESAR", "OK", AlertManager.AlertType.SendInfoToUser, null, null, "#1D3665", "#5CB948");
                    }
                    else
                    {
                        // ErrorResponse may be null. In that case the null-conditional yields null
                        // and the generic message is shown instead.
                        if (!string.IsNullOrWhiteSpace(response.ErrorResponse?.Message))
                        {
                            await Application.Current.MainPage.DisplayAlert("Recuperar contraseña", response.ErrorResponse?.Message, "Ok");
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Recuperar contraseña", "Error, por favor intentelo mas tarde.", "Ok");
                        }
                    }
                }
                catch (Exception e)
                {
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert("Recuperar contraseña", "Error, por favor intentelo mas tarde.", "Ok");
                }
                finally
                {
                    // Runs on success, failure and exception alike, so a later tap can always
                    // start a new request.
                    IsDoingTask = false;
                }
            }
        }
    }
}
