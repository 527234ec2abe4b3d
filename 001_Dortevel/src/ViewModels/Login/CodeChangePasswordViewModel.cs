/*
 * Drives the screen where a user enters a reset code and a new password twice. Two commands flip
 * the show/hide flags for the password entries, and one pushes the account recovery page. The send
 * command validates the fields locally, then calls SessionManager.RestorePassword with the three
 * values. Every outcome is reported through a MainPage alert: success moves to the login route,
 * and a failed response shows the server's message when it has one. A validation failure stops
 * before the request, and an exception shows the fixed retry text.
 */
using Dortevel.Helpers;
using Dortevel.Model.Api;
using Dortevel.ViewModels.Base;
using Dortevel.Views.Login;
using LanbeLia.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dortevel.ViewModels.Login
{
    public class CodeChangePasswordViewModel : BaseViewModel
    {
        #region Attributes
        private Command _onNewPasswordCommand, _onConfirmNewPasswordCommand, _onSendCodeAndPasswordPasswordCommand, _onBackButtonPressedCommand;
        private string _code = "",
            _newPassword = "",
            _confirmNewPassword = "";
        /// <summary>
        /// Both start true; the commands only toggle them, and the bound view decides whether true
        /// means hidden or shown text.
        /// </summary>
        private bool _newPasswordIconOption = true,
            _confirmNewPasswordIconOption = true;
        #endregion

        #region Properties
        public string Code { get => _code; set { SetProperty(ref _code, value); } }
        public string NewPassword { get => _newPassword; set { SetProperty(ref _newPassword, value); } }
        public string ConfirmNewPassword { get => _confirmNewPassword; set { SetProperty(ref _confirmNewPassword, value); } }

        public bool NewPasswordIconOption { get => _newPasswordIconOption; set { SetProperty(ref _newPasswordIconOption, value); } }
        public bool ConfirmNewPasswordIconOption { get => _confirmNewPasswordIconOption; set { SetProperty(ref _confirmNewPasswordIconOption, value); } }
        #endregion

        #region Commands
        /// <summary>
        /// Comando mostrar o esconder contraseña
        /// </summary>
        public Command OnNewPasswordCommand
        {
            get => _onNewPasswordCommand ?? (_onNewPasswordCommand = new Command(ExecuteNewPasswordCommand));
        }
        /// <summary>
        /// Comando mostrar o esconder confirmar contraseña
        /// </summary>
        public Command OnConfirmNewPasswordCommand
        {
            get => _onConfirmNewPasswordCommand ?? (_onConfirmNewPasswordCommand = new Command(ExecuteConfirmNewPasswordCommand));
        }
        /// <summary>
        /// Comando enviar 
        /// </summary>
        public Command OnSendCodeAndPasswordPasswordCommand
        {
            get => _onSendCodeAndPasswordPasswordCommand ?? (_onSendCodeAndPasswordPasswordCommand = new Command(ExecuteSendCodeAndPasswordCommand));
        }
        /// <summary>
        /// Comando regresar a recuperar cuenta
        /// </summary>
        public Command OnBackButtonPressedCommand
        {
            get => _onBackButtonPressedCommand ?? (_onBackButtonPressedCommand = new Command(ExecuteBackButtonPressedCommand));
        }
        #endregion

        #region Methods

        void ExecuteNewPasswordCommand(object obj)
        {
            NewPasswordIconOption = !NewPasswordIconOption;
        }
        void ExecuteConfirmNewPasswordCommand(object obj)
        {
            ConfirmNewPasswordIconOption = !ConfirmNewPasswordIconOption;
        }
        async void ExecuteBackButtonPressedCommand(object obj)
        {
            // Pushes a new RecoverAccountPage without animation (the false argument) instead of
            // popping back to an existing one.
            await Shell.Current.Navigation.PushAsync(new RecoverAccountPage(), false);
        }
        async void ExecuteLoginCommand(object obj)
        {
            await Shell.Current.Navigation.PopAsync();
        }
        async void ExecuteSendCodeAndPasswordCommand(object obj)
        {
            // Any exception thrown here ends the command with the generic error alert.
            try
            {
                // On failure ValidField has already shown its own alert, so the command ends here
                // without a request.
                if (await ValidField())
                {
                    var responseRestorePassword = await SessionManager.Instance.RestorePassword(Code, NewPassword, ConfirmNewPassword);
                    if (responseRestorePassword.IsSuccess)
                    {
                        await Application.Current.MainPage.DisplayAlert("Cambio de contraseña", "Cambio de contraseña exitoso. Ingresa con tu correo y nueva contraseña", "Ok");
                        // The leading // makes this an absolute Shell route, so login replaces the
                        // current navigation stack instead of being pushed on top of it.
                        await Shell.Current.GoToAsync("//login");
                        return;
                    }
                    // A failed response with a non-blank error message shows that message; any
                    // other failure falls through to the generic retry text.
                    if (!string.IsNullOrWhiteSpace(responseRestorePassword?.ErrorResponse?.Message))
                    {
                        await Application.Current.MainPage.DisplayAlert("Cambio de contraseña", responseRestorePassword.ErrorResponse?.Message, "Ok");
                        return;
                    }
                    await Application.Current.MainPage.DisplayAlert("Cambio de contraseña", "Error, por favor intento más tarde.", "Ok");
                } 
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("Cambio de contraseña", "Error, por favor intento más tarde.", "Ok");
            }
        }
        /// <summary>
        /// Checks run in order, and the first failure shows a single alert and returns false. The
        /// first three branches fire only when exactly one field is blank. Any other blank pattern
        /// reaches the fourth: Code "", NewPassword "abc", ConfirmNewPassword "" matches none of
        /// the first three and gets the generic missing-fields message.
        /// </summary>
        async Task<bool> ValidField()
        {
            if (string.IsNullOrWhiteSpace(Code) && !string.IsNullOrWhiteSpace(NewPassword) && !string.IsNullOrWhiteSpace(ConfirmNewPassword))
            {
                await Application.Current.MainPage.DisplayAlert("Cambio de contraseña", "Te faltan capturar el código", "Ok");
                return false;
            }
            else if (!string.IsNullOrWhiteSpace(Code) && string.IsNullOrWhiteSpace(NewPassword) && !string.IsNullOrWhiteSpace(ConfirmNewPassword))
            {
                await Application.Current.MainPage.DisplayAlert("Cambio de contraseña", "Te faltan capturar la contraseña", "Ok");
                return false;
            }
            else if (!string.IsNullOrWhiteSpace(Code) && !string.IsNullOrWhiteSpace(NewPassword) && string.IsNullOrWhiteSpace(ConfirmNewPassword))
            {
                await Application.Current.MainPage.DisplayAlert("Cambio de contraseña", "Te faltan capturar la confirmacioón de la contraseña", "Ok");
                return false;
            }
            else if (string.IsNullOrWhiteSpace(Code) || string.IsNullOrWhiteSpace(NewPassword) || string.IsNullOrWhiteSpace(ConfirmNewPassword))
            {
                await Application.Current.MainPage.DisplayAlert("Cambio de contraseña", "Te faltan por capturar campos", "Ok");
                return false;
            }
            // Helper.ValidatePassword applies the strength rules and supplies the message shown.
            // It runs before the match check, so a weak password is reported even when the two
            // entries differ.
            if(!Helper.ValidatePassword(NewPassword, out string message))
            {
                await Application.Current.MainPage.DisplayAlert("Cambio de contraseña", message, "Ok");
                return false;
            }
            
            // String != compares ordinally and case-sensitively, so the two entries must match
            // exactly, including any surrounding spaces.
            if (NewPassword != ConfirmNewPassword)
            {
                await Application.Current.MainPage.DisplayAlert("Cambio de contraseña", "La contraseña y confirmar contraseña deben coincidir", "Ok");
                return false;
            }
            return true;
        }
        #endregion
        public CodeChangePasswordViewModel()
        {

        }
    }
}
