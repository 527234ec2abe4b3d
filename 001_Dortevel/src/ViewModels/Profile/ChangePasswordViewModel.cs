/*
 * Runs a change-password form with three bound strings: the current password, the new one and its
 * repeat. UpdatedCommand runs checks in a fixed order: network access, the stored password is
 * present and equals the entered current one, the new password passes Helper validation, and the
 * repeat matches. The first check that fails shows an alert and stops the save. On success the
 * session manager updates the password, the locally stored copy is replaced and the page is
 * popped.
 */
using Dortevel.Helpers;
using Dortevel.ViewModels.Base;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dortevel.ViewModels.Profile
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        #region Constructors
        public ChangePasswordViewModel()
        {
            PageName = "Cambiar Contraseña";
        }
        #endregion Constructors

        #region Attributes

        /// <summary>
        /// Backing field for UpdatedCommand, created on the first read and reused afterwards.
        /// </summary>
        private CommandExtended _onSaveCommand;

        /// <summary>
        /// Контрасена текущая
        /// </summary>
        private string _currentPassword;

        /// <summary>
        /// Контрасена
        /// </summary>
        private string _password;

        /// <summary>
        /// Повтор контрасена
        /// </summary>
        private string _repeatPassword;

        #endregion Attributes

        #region Commands

        public CommandExtended UpdatedCommand
        {
            get { return _onSaveCommand ?? (_onSaveCommand = new CommandExtended(async () => await ExecuteSaveCommand())); }
            
        }

        public string CurrentPassword
        {
            get
            {
                return _currentPassword;
            }
            set
            {
                // Notifies only when the text really changes, so setting the same value again
                // raises no PropertyChanged; Password and RepeatPassword follow the same pattern.
                if (_currentPassword != value)
                {
                    _currentPassword = value;
                    OnPropertyChanged(nameof(CurrentPassword));
                }
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged(nameof(Password));
                }
            }
        }

        public string RepeatPassword
        {
            get
            {
                return _repeatPassword;
            }
            set
            {
                if (_repeatPassword != value)
                {
                    _repeatPassword = value;
                    OnPropertyChanged(nameof(RepeatPassword));
                }
            }
        }


        private async Task ExecuteSaveCommand()
        {
            // Checked first, so when offline no validation alert is shown and nothing is compared.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await App.Current.MainPage.DisplayAlert("Error", "No hay conexión a internet", "Ok");
                return;
            }

            // Filled by the out parameter of each Helper call and shown as the alert text when
            // that call returns false.
            var message = string.Empty;
            var currentPassword = AppMobileSettings.UserPassword;

            // An empty or missing stored password gives the same mismatch alert as a wrong entry,
            // so the form can't be passed without a saved password.
            if (string.IsNullOrEmpty(currentPassword))
            {
                await App.Current.MainPage.DisplayAlert("Error", "Contraseña actual no coincide", "Ok");
                return;
            }
            // Plain string equality with the stored value; a null CurrentPassword fails against
            // any non-empty stored password.
            if (currentPassword != CurrentPassword)
            {
                await App.Current.MainPage.DisplayAlert("Error", "Contraseña actual no coincide", "Ok");
                return;
            }

            if (!Helper.ValidatePassword(Password, out message))
            {
                await App.Current.MainPage.DisplayAlert("Error", message, "Ok");
                return;
            }

            // Runs only after the new password itself is valid, then compares the repeat against
            // it.
            if (!Helper.ValidateRepeatPassword(RepeatPassword, Password, out message))
            {
                await App.Current.MainPage.DisplayAlert("Error", message, "Ok");
                return;
            }

            // Set only once all local checks have passed; both response branches reset it before
            // showing their alert.
            IsBusy = true;

            var response = await Services.SessionManager.Instance.UpdatePassword(AppMobileSettings.UserId, Password);

            // Item1 of the returned tuple is read as the success flag; Item2 is not used.
            if (response.Item1)
            {
                IsBusy = false;

                // Replacing the stored copy makes the next change compare against the new
                // password.
                AppMobileSettings.UserPassword = Password;

                await App.Current.MainPage.DisplayAlert("Dortevel", "Contraseña Actualizada", "Ok");
                await NavigationPageHelper.Instance.PopAsync(true);
            }
            else
            {
                IsBusy = false;
                await App.Current.MainPage.DisplayAlert("Error", "No es posible registar a este usuario", "Ok");
            }
        }

        #endregion Commands
    }
}
