/*
 * Backs a change-password screen. Three bindable text fields hold the current, new and
 * confirmation passwords, and three boolean flags flip each time their commands run. The update
 * command first runs Validate, which shows an alert and stops at the first failed check, then
 * sends all three values to SessionManager.UpdatePassword. A success alert pops the page through
 * OnCLose once it is handled; a failure shows the server's message or a generic one. IsDoingTask
 * guards the update so that only one request runs at a time.
 */
using Dortevel.Helpers;
using LanbeLia.Services;
using Dortevel.ViewModels.Base;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dortevel.ViewModels
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        private string _currentPassword = "";
        private string _newPassword = "";
        private string _confirmPassword = "";
        /// <summary>
        /// Command fields stay null until their property is first read, then hold the single
        /// instance handed to every binding.
        /// </summary>
        private Command _onCurrentPasswordCommand;
        private Command _onNewPasswordCommand;
        private Command _onConfirmNewPasswordCommand;
        private Command _onUpdatePasswordCommand;
        /// <summary>
        /// The three icon flags start true, so the first run of each command sets its flag to
        /// false; each flag changes independently of the others.
        /// </summary>
        private bool _currentPasswordIconOption = true;
        private bool _newPasswordIconOption = true;
        private bool _confirmPasswordIconOption = true;

        public ChangePasswordViewModel()
        {
        }

        public string CurrentPassword
        {
            get => _currentPassword;
            set => SetProperty(ref _currentPassword, value);
        }

        public string NewPassword
        {
            get => _newPassword;
            set => SetProperty(ref _newPassword, value);
        }

        public string ConfirmPassword
        {
            get => _confirmPassword;
            set => SetProperty(ref _confirmPassword, value);
        }

        public bool CurrentPasswordIconOption
        {
            get => _currentPasswordIconOption;
            set => SetProperty(ref _currentPasswordIconOption, value);
        }

        public bool NewPasswordIconOption
        {
            get => _newPasswordIconOption;
            set => SetProperty(ref _newPasswordIconOption, value);
        }

        public bool ConfirmNewPasswordIconOption
        {
            get => _confirmPasswordIconOption;
            set => SetProperty(ref _confirmPasswordIconOption, value);
        }

        private bool _isDoingTask;

        public bool IsDoingTask
        {
            get => _isDoingTask;
            set => SetProperty(ref _isDoingTask, value);
        }

        public Command OnCurrentPasswordCommand
        {
            get => _onCurrentPasswordCommand ?? (_onCurrentPasswordCommand = new Command(ExecuteCurrentPassword));
        }

        public Command OnNewPasswordCommand
        {
            get => _onNewPasswordCommand ?? (_onNewPasswordCommand = new Command(ExecuteNewPassword));
        }

        public Command OnConfirmNewPasswordCommand
        {
            get => _onConfirmNewPasswordCommand ?? (_onConfirmNewPasswordCommand = new Command(ExecuteConfirmNewPassword));
        }

        public Command OnUpdatePasswordCommand
        {
            get => _onUpdatePasswordCommand ?? (_onUpdatePasswordCommand = new Command(ExecuteUpdatePasswordCommand));
        }

        /// <summary>
        /// Ignores its parameter and inverts the matching flag, which raises a change notification
        /// through SetProperty.
        /// </summary>
        private void ExecuteCurrentPassword(object obj)
        {
            CurrentPasswordIconOption = !CurrentPasswordIconOption;
        }

        private void ExecuteNewPassword(object obj)
        {
            NewPasswordIconOption = !NewPasswordIconOption;
        }

        private void ExecuteConfirmNewPassword(object obj)
        {
            ConfirmNewPasswordIconOption = !ConfirmNewPasswordIconOption;
        }

        private async void ExecuteUpdatePasswordCommand(object obj)
        {
            // A second tap while a request is pending returns here without doing any work, so the
            // service is not called twice.
            if (IsDoingTask)
                return;

            IsDoingTask = true;

            try
            {
                // When Validate returns false it has already shown its own alert, so nothing more
                // is done here and finally clears the busy flag.
                if (await Validate())
                {
                    var response = await SessionManager.Instance.UpdatePassword(CurrentPassword, NewPassword, ConfirmPassword);
                    if (response.IsSuccess)
                    {
                        // OnCLose is passed as the callback, so the page is popped only after this
                        // alert is handled; the return still runs the finally block that resets
                        // IsDoingTask.
                        await AlertManager.ShowAlert("Cambio de contraseña", "!El cambio de contraseña fue exitoso!", "Ok", AlertManager.AlertType.Standard, null, OnCLose, "#1D3665", "#5CB948");
                        return;
                    }
                    else
                    {
                        // The server message is shown as is when present and not blank; a null
                        // ErrorResponse falls through to the generic text.
                        if (!string.IsNullOrWhiteSpace(response.ErrorResponse?.Message))
                        {
                            await Application.Current.MainPage.DisplayAlert("Cambio de contraseña", response.ErrorResponse.Message, "Ok");
                            return;
                        }

                        await Application.Current.MainPage.DisplayAlert("Cambio de contraseña", "Error al cambiar la contraseña", "Ok");
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from validation, the service call or the alerts are only written to
                // debug output, and the user sees no alert for them.
                System.Diagnostics.Debug.WriteLine(e.Message);
            }
            finally
            {
                IsDoingTask = false;
            }
        }

        private async void OnCLose()
        {
            // PopAsync runs through InvokeOnMainThreadAsync so navigation happens on the UI
            // thread, whichever thread makes the callback.
            await Device.InvokeOnMainThreadAsync(() => Shell.Current.Navigation.PopAsync());
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, each showing its own alert:
        /// the three single-missing-field cases, then any other blank combination, then the helper
        /// rules for the new password, then the match with the confirmation.
        /// </summary>
        private async Task<bool> Validate()
        {
            if (string.IsNullOrWhiteSpace(CurrentPassword) && !string.IsNullOrWhiteSpace(NewPassword) && !string.IsNullOrWhiteSpace(ConfirmPassword))
            {
                await Application.Current.MainPage.DisplayAlert("Cambio de contraseña", "Falta capturar tu contraseña actual", "Ok");
                return false;
            }

            if (!string.IsNullOrWhiteSpace(CurrentPassword) && string.IsNullOrWhiteSpace(NewPassword) && !string.IsNullOrWhiteSpace(ConfirmPassword))
            {
                await Application.Current.MainPage.DisplayAlert("Cambio de contraseña", "Falta capturar la nueva contraseña", "Ok");
                return false;
            }

            if (!string.IsNullOrWhiteSpace(CurrentPassword) && !string.IsNullOrWhiteSpace(NewPassword) && string.IsNullOrWhiteSpace(ConfirmPassword))
            {
                await Application.Current.MainPage.DisplayAlert("Cambio de contraseña", "Falta capturar la confirmación de contraseña", "Ok");
                return false;
            }

            // Catches every blank combination the three checks above do not cover; for example,
            // current blank, new blank and confirmation filled shows this generic message.
            if (string.IsNullOrWhiteSpace(CurrentPassword) || string.IsNullOrWhiteSpace(NewPassword) || string.IsNullOrWhiteSpace(ConfirmPassword))
            {
                await Application.Current.MainPage.DisplayAlert("Cambio de contraseña", "Falta capturar campos", "Ok");
                return false;
            }

            string errorMessage;
            // Helper.ValidatePassword supplies the text shown when it rejects the password, and
            // the repeat check below reuses the same errorMessage variable.
            if (!Helper.ValidatePassword(NewPassword, out errorMessage))
            {
                await Application.Current.MainPage.DisplayAlert("Cambio de contraseña", errorMessage, "Ok");
                return false;
            }

            // Runs only after the new password has passed its own rules, so a mismatch message
            // never appears for a password that would be rejected anyway.
            if (!Helper.ValidateRepeatPassword(ConfirmPassword, NewPassword, out errorMessage))
            {
                await Application.Current.MainPage.DisplayAlert("Cambio de contraseña", errorMessage, "Ok");
                return false;
            }

            return true;
        }
    }
}
