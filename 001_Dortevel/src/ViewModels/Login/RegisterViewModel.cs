using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Dortevel.Helpers;
using Dortevel.ViewModels.Base;
using Xamarin.Forms;
using SessionManager = LanbeLia.Services.SessionManager;

namespace Dortevel.ViewModels.Login
{
    /// <summary>
    /// Drives the registration screen: the account data the server's /registro asks for (name,
    /// both last names, birth date, gender, email and password). A registered user signs in from
    /// the login screen afterwards. SaveEmailViewModel reuses the account data part.
    /// </summary>
    public class RegisterViewModel : BaseViewModel
    {
        private string _name = "";
        private string _firstLastName = "";
        private string _lastName = "";
        private string _email = "";
        private string _password = "";
        private string _confirmPassword = "";
        private string _gender;
        private DateTime _birthDate;
        private bool _birthDateSelected;
        private bool _isDoingTask;

        private Command _onRegisterCommand;
        private Command _onLoginCommand;

        public RegisterViewModel()
        {
            PageName = "Registro";
            // Birth dates are limited to ages 13 to 80, and the picker starts at the youngest
            // allowed date.
            MinDate = DateTime.Now.ToLocalTime().AddYears(-80);
            MaxDate = DateTime.Now.ToLocalTime().AddYears(-13);
            _birthDate = MaxDate.Date;
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string FirstLastName
        {
            get => _firstLastName;
            set => SetProperty(ref _firstLastName, value);
        }

        public string LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public string ConfirmPassword
        {
            get => _confirmPassword;
            set => SetProperty(ref _confirmPassword, value);
        }

        public DateTime MinDate { get; }

        public DateTime MaxDate { get; }

        /// <summary>
        /// Only a date the user picks counts; the starting date alone is not sent.
        /// </summary>
        public DateTime BirthDate
        {
            get => _birthDate;
            set
            {
                if (SetProperty(ref _birthDate, value))
                {
                    _birthDateSelected = true;
                }
            }
        }

        /// <summary>
        /// Formatted with the es-MX short date pattern, as the rest of the app sends dates.
        /// </summary>
        public string BirthDateString => BirthDate.ToString("d", CultureInfo.CreateSpecificCulture("es-MX"));

        public IList<string> Genders { get; } = new List<string> { "Mujer", "Hombre", "Otro" };

        public string Gender
        {
            get => _gender;
            set => SetProperty(ref _gender, value);
        }

        /// <summary>
        /// The server's codes: M for Mujer, H for Hombre, O for Otro, and "-" when none is chosen.
        /// </summary>
        public string GenderString
        {
            get
            {
                switch (Gender)
                {
                    case "Mujer":
                        return "M";
                    case "Hombre":
                        return "H";
                    case "Otro":
                        return "O";
                }
                return "-";
            }
        }

        public bool IsDoingTask
        {
            get => _isDoingTask;
            set => SetProperty(ref _isDoingTask, value);
        }

        public Command OnRegisterCommand => _onRegisterCommand ?? (_onRegisterCommand = new Command(ExecuteRegisterCommand));

        public Command OnLoginCommand => _onLoginCommand ?? (_onLoginCommand = new Command(ExecuteLoginCommand));

        private async void ExecuteLoginCommand(object obj)
        {
            await Shell.Current.GoToAsync("//login");
        }

        /// <summary>
        /// Connectivity first, then the form with one alert for the first missing or wrong field,
        /// and only then the re-entry guard, as on the login screen.
        /// </summary>
        private async void ExecuteRegisterCommand(object obj)
        {
            if (!App.IsInternetAvailable)
            {
                await Application.Current.MainPage.DisplayAlert("Internet", "No hay conexión a internet", "Ok");
                return;
            }

            if (!await CanSend())
            {
                return;
            }

            if (IsDoingTask)
            {
                return;
            }

            IsDoingTask = true;
            try
            {
                await SendAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert(AlertTitle, "Error, por favor intentelo más tarde.", "Ok");
            }
            finally
            {
                IsDoingTask = false;
            }
        }

        protected virtual string AlertTitle => "Registro";

        /// <summary>
        /// The account data: name, paternal last name and birth date are required.
        /// </summary>
        protected async Task<bool> CanSendAccountData()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                await Application.Current.MainPage.DisplayAlert(AlertTitle, "Falta capturar el nombre", "Ok");
                return false;
            }

            if (string.IsNullOrWhiteSpace(FirstLastName))
            {
                await Application.Current.MainPage.DisplayAlert(AlertTitle, "Falta capturar el apellido paterno", "Ok");
                return false;
            }

            if (!_birthDateSelected)
            {
                await Application.Current.MainPage.DisplayAlert(AlertTitle, "Falta capturar la fecha de nacimiento", "Ok");
                return false;
            }

            return true;
        }

        protected virtual async Task<bool> CanSend()
        {
            if (!await CanSendAccountData())
            {
                return false;
            }

            if (!Helper.ValidateEmail(Email, out string message))
            {
                await Application.Current.MainPage.DisplayAlert(AlertTitle, message, "Ok");
                return false;
            }

            if (!Helper.ValidatePassword(Password, out message))
            {
                await Application.Current.MainPage.DisplayAlert(AlertTitle, message, "Ok");
                return false;
            }

            if (!Helper.ValidateRepeatPassword(ConfirmPassword, Password, out message))
            {
                await Application.Current.MainPage.DisplayAlert(AlertTitle, message, "Ok");
                return false;
            }

            return true;
        }

        /// <summary>
        /// On success the user goes back to the login screen to sign in with the new account.
        /// </summary>
        protected virtual async Task SendAsync()
        {
            IsBusy = true;
            var response = await SessionManager.Instance.Register(Name.Trim(), FirstLastName.Trim(), LastName?.Trim() ?? "", BirthDateString, GenderString, Email.Trim(), Password);
            IsBusy = false;

            if (response.IsSuccess)
            {
                await Application.Current.MainPage.DisplayAlert(AlertTitle, "Registro exitoso. Ingresa con tu correo y contraseña", "Ok");
                await Shell.Current.GoToAsync("//login");
                return;
            }

            if (!string.IsNullOrWhiteSpace(response.ErrorResponse?.Message))
            {
                await Application.Current.MainPage.DisplayAlert(AlertTitle, response.ErrorResponse.Message, "Ok");
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(AlertTitle, "No se pudo completar el registro, por favor intentelo más tarde.", "Ok");
            }
        }
    }
}
