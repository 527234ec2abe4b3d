/*
 * Backs the profile page. It loads the user's profile from the server into bindable fields and
 * mirrors those fields into AppMobileSettings. It also lets the user pick a gender and save edits.
 * LoadDataAsync runs from the constructor and again on each OnAppearing; the _loadingData flag
 * makes an overlapping call return at once. The BirthDate setter raises
 * BirthDateChangedOnOpenControl, and together with EnterDateControl it decides whether a save
 * sends the birth date. Saving rejects blank name fields by restoring their stored values, and a
 * failed save puts back the stored birth date.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Dortevel.Helpers;
using Dortevel.ViewModels.Base;
using Dortevel.ViewModels.Login;
using Dortevel.ViewModels.Profile;
using Dortevel.Views;
using Dortevel.Views.Membership;
using Dortevel.Views.Profile;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.ViewModels
{
    public class ProfileViewModel : BaseViewModel
    {
        private GenderCat _gender;
        private Command _onGenderCommand;
        private DateTime _bithDate;
        private DateTime _minDate;
        private DateTime _maxhDate;
        private bool _birthDateChanged;
        /// <summary>
        /// Re-entrance guard for LoadDataAsync; true only while a load is running.
        /// </summary>
        private bool _loadingData;
        private bool _enterDateControl;
        private bool _birthDateChangedOnOpenControl;
        private Command _onChangePasswordCommand;
        private Command _onEditCommand;
        private string _name = "";
        private string _firstLastName = "";
        private string _lastName = "";
        private string _email = "";
        private string _phone = "";
        private string _birthDateString = "";
        private bool _canChangeData = true;
        private bool _isDoingTask = false;
        public ProfileViewModel()
        {
            // Limits the date picker so the birth date lies between 80 and 13 years before now.
            MinDate = DateTime.Now.ToLocalTime().AddYears(-80);
            MaxDate = DateTime.Now.ToLocalTime().AddYears(-13);
            // This starts the picker at the youngest allowed date. Because it differs from the
            // default DateTime, the setter fires and sets BirthDateChangedOnOpenControl to true.
            BirthDate = MaxDate;
            // Not awaited. If OnAppearing calls LoadDataAsync while this call is still running,
            // the _loadingData guard makes the second call return.
            LoadDataAsync();
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();
            await LoadDataAsync();
        }

        public Command OnGenderCommand
        {
            get
            {
                // The parameter is the lowercase code bound in the view, handled by
                // ExecuteGenderCommand.
                return _onGenderCommand ?? (_onGenderCommand = new Command<string>(ExecuteGenderCommand));
            }
        }

        public Command OnChangePassordCommand
        {
            get
            {
                return _onChangePasswordCommand ?? (_onChangePasswordCommand = new Command(ExecuteChangePasswordCommand));
            }
        }

        public Command OnEditCommand
        {
            get
            {
                return _onEditCommand ?? (_onEditCommand = new Command<string>(ExecuteEditCommand));
            }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        public string FirstLastName
        {
            get { return _firstLastName; }
            set { SetProperty(ref _firstLastName, value); }
        }
        public string LastName
        {
            get { return _lastName; }
            set { SetProperty(ref _lastName, value); }
        }
        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }
        public string Phone
        {
            get { return _phone; }
            set { SetProperty(ref _phone, value); }
        }

        public GenderCat Gender
        {
            get { return _gender; }
            set
            {
                // SetProperty returns true only on a real change, so GenderString listeners are
                // notified only then.
                if (SetProperty(ref _gender, value))
                {
                    OnPropertyChanged(nameof(GenderString));
                }
            }
        }

        public string GenderString
        {
            get
            {
                // Produces the same codes LoadDataAsync reads from Genero: Female is "M", Male is
                // "H", Otro is "O", and None or any other value gives "-". This string is what
                // EditProfile sends.
                if (Gender == GenderCat.Female)
                    return "M";

                if (Gender == GenderCat.Male)
                    return "H";

                if (Gender == GenderCat.Otro)
                    return "O";

                return "-";
            }
        }

        public DateTime BirthDate
        {
            get { return _bithDate; }
            set
            {
                // Only an actual change raises the flags and refreshes BirthDateString; assigning
                // the same date leaves them untouched.
                if (SetProperty(ref _bithDate, value))
                {
                    _birthDateChanged = true;
                    BirthDateChangedOnOpenControl = true;
                    OnPropertyChanged(nameof(BirthDateString));
                }

            }
        }

        public DateTime MinDate
        {
            get { return _minDate; }
            set { SetProperty(ref _minDate, value); }
        }

        public DateTime MaxDate
        {
            get { return _maxhDate; }
            set { SetProperty(ref _maxhDate, value); }
        }

        public bool CanChangeData
        {
            get { return _canChangeData; }
            set { SetProperty(ref _canChangeData, value); }
        }

        /// <summary>
        /// When both this and BirthDateChangedOnOpenControl are true, ExecuteEditCommand sends
        /// BirthDateString. A failed save of such a date clears both.
        /// </summary>
        public bool EnterDateControl
        {
            get { return _enterDateControl; }
            set { SetProperty(ref _enterDateControl, value); }
        }

        public bool BirthDateChangedOnOpenControl
        {
            get { return _birthDateChangedOnOpenControl; }
            set { SetProperty(ref _birthDateChangedOnOpenControl, value); }
        }

        public bool IsDoingTask
        {
            get { return _isDoingTask; }
            set { SetProperty(ref _isDoingTask, value); }
        }

        public string BirthDateString
        {
            // Formatted with the es-MX short date pattern "d". LoadDataAsync and the failed-save
            // path parse with the same pattern, so a saved string reads back as the same date.
            get { return BirthDate.ToString("d", CultureInfo.CreateSpecificCulture("es-MX")); }
        }

        /// <summary>
        /// Hidden when the user signed in with Facebook, Google or Apple.
        /// </summary>
        public bool ShowChangePassword
        {
            get
            {
                if (AppMobileSettings.IsFacebookLoginIn ||
                    AppMobileSettings.IsGoogleLoginIn ||
                    AppMobileSettings.IsAppleLoginIn)
                    return false;
                else
                    return true;
            }
        }

        private async Task LoadDataAsync()
        {
            if (_loadingData)
                return;

            _loadingData = true;
            try
            {
                var response = await LanbeLia.Services.SessionManager.Instance.Profile();
                if(response.IsSuccess)
                {
                    // Through the null-conditional, a success with a null SuccessResponse sets
                    // these fields to null.
                    Name = response.SuccessResponse?.Nombre;
                    FirstLastName = response.SuccessResponse?.ApellidoPaterno;
                    LastName = response.SuccessResponse?.ApellidoMaterno;
                    Email = response.SuccessResponse?.Correo;
                    Phone = response.SuccessResponse?.Celular;
                    // Maps the server code to the enum; any code other than "M", "H" or "O",
                    // including null, gives None.
                    if (response.SuccessResponse?.Genero == "M")
                    {
                        Gender = GenderCat.Female;
                    }
                    else if (response.SuccessResponse?.Genero == "H")
                    {
                        Gender = GenderCat.Male;
                    }
                    else if (response.SuccessResponse?.Genero == "O")
                    {
                        Gender = GenderCat.Otro;
                    }
                    else
                    {
                        Gender = GenderCat.None;
                    }

                    // A missing value locks editing.
                    CanChangeData = response.SuccessResponse?.PuedeModificarDatos ?? false;

                    DateTime birthdate;

                    // Only a string that exactly matches the es-MX "d" pattern replaces BirthDate.
                    // Anything else keeps the previous value, which on the first load is MaxDate.
                    if (DateTime.TryParseExact(response.SuccessResponse?.FechaNacimiento, "d", CultureInfo.CreateSpecificCulture("es-MX"), DateTimeStyles.None, out birthdate))
                    {
                        BirthDate = birthdate; 
                    }

                    AppMobileSettings.UserId = response.SuccessResponse?.Id;
                    AppMobileSettings.UserName = Name;
                    AppMobileSettings.UserFatherLastName = FirstLastName;
                    AppMobileSettings.UserMotherLastName = LastName;
                    AppMobileSettings.UserPhone = Phone;
                    AppMobileSettings.UserGender = response.SuccessResponse?.Genero;
                    AppMobileSettings.UserBirthdate = response.SuccessResponse?.FechaNacimiento;
                    // Parts are joined with single spaces, and null parts become empty. For
                    // example, "N", "P" and null give "N P ".
                    AppMobileSettings.UserDisplayname = Name + " " + FirstLastName +" "+ LastName;
                    // Interpolation turns a null Visitas into an empty string.
                    AppMobileSettings.UserCurrentVisits = $"{response.SuccessResponse?.Visitas}";
                    AppMobileSettings.UserPoints = response.SuccessResponse?.Puntos ?? "";
                    AppMobileSettings.UserBarCode = response.SuccessResponse?.Tarjeta ?? "";
                    Helper.SetLevelToLocalStringFromServerId(response.SuccessResponse?.Nivel);
                }
                else
                {
                    // A failed load locks editing before the alert is shown.
                    CanChangeData = false;
                    await Application.Current.MainPage.DisplayAlert("Perfil", $"No se pudieron obtener los datos de perfil del servidor. Por favor intentelo más tarde", "Ok");
                }
            }
            catch (Exception)
            {
            }
            // Sits outside the try, so the guard is cleared after success, failure or a swallowed
            // exception, and later calls can load again.
            _loadingData = false;
        }

        /// <summary>
        /// Ignored while CanChangeData is false. These view codes differ from the server codes: "m"
        /// is Male, "f" is Female, "o" is Otro, and anything else is None.
        /// </summary>
        private void ExecuteGenderCommand(string gender)
        {
            if (CanChangeData)
            {
                if (gender == "m")
                {
                    Gender = GenderCat.Male;
                }
                else if (gender == "f")
                {
                    Gender = GenderCat.Female;
                }
                else if (gender == "o")
                {
                    Gender = GenderCat.Otro;
                }
                else
                {
                    Gender = GenderCat.None;
                }
            }
        }

        private void ExecuteChangePasswordCommand(object obj)
        {
        }

        private async void ExecuteEditCommand(string p)
        {
            try
            {
                // The first blank name field shows an alert, is restored from its last stored
                // value and ends the save. These checks run before the busy check.
                if (string.IsNullOrWhiteSpace(Name))
                {
                    await Application.Current.MainPage.DisplayAlert("Editar perfil", "Nombre no puede estar vacio", "Ok");
                    Name = AppMobileSettings.UserName;
                    return;
                }
                if (string.IsNullOrWhiteSpace(FirstLastName))
                {
                    await Application.Current.MainPage.DisplayAlert("Editar perfil", "Apellido paterno no puede estar vacio", "Ok");
                    FirstLastName = AppMobileSettings.UserFatherLastName;
                    return;
                }
                if (string.IsNullOrWhiteSpace(LastName))
                {
                    await Application.Current.MainPage.DisplayAlert("Editar perfil", "Apellido materno no puede estar vacio", "Ok");
                    LastName = AppMobileSettings.UserMotherLastName;
                    return;
                }

                // Stops a second tap from sending another request while one is in flight.
                if (IsDoingTask)
                    return;

                IsDoingTask = true;

                LanbeLia.Models.Response<Model.Api.ProfileResponse, LanbeLia.Models.ErrorResponse> response = null;
                
                // The birth date is sent only when both flags are true; otherwise an empty string
                // is sent in its place.
                if(EnterDateControl &&BirthDateChangedOnOpenControl)
                    response = await LanbeLia.Services.SessionManager.Instance.EditProfile(Name, FirstLastName, LastName, BirthDateString, GenderString, Phone);
                else
                    response = await LanbeLia.Services.SessionManager.Instance.EditProfile(Name, FirstLastName, LastName, string.Empty, GenderString, Phone);
                
                // On success the stored settings take the edited values, so later blank-field
                // checks restore these. UserBirthdate takes BirthDateString even when no date was
                // sent.
                if(response.IsSuccess)
                {
                    AppMobileSettings.UserName = Name;
                    AppMobileSettings.UserFatherLastName = FirstLastName;
                    AppMobileSettings.UserMotherLastName = LastName;
                    AppMobileSettings.UserBirthdate = BirthDateString;
                    AppMobileSettings.UserPhone = Phone;
                    AppMobileSettings.UserGender = GenderString;
                    await Application.Current.MainPage.DisplayAlert("Editar perfil", "Tus datos se guardaron con éxito", "Ok");
                }
                else
                {
                    // When the rejected request carried a date, the flags are cleared and
                    // BirthDate is parsed back from the stored UserBirthdate. If that string does
                    // not match the "d" pattern, the picker keeps the rejected date.
                    if (EnterDateControl && BirthDateChangedOnOpenControl)
                    {
                        EnterDateControl = false;
                        BirthDateChangedOnOpenControl = false;
                        DateTime birthdate;
                        if (DateTime.TryParseExact(AppMobileSettings.UserBirthdate, "d", CultureInfo.CreateSpecificCulture("es-MX"), DateTimeStyles.None, out birthdate))
                        {
                            BirthDate = birthdate;
                        }
                    }
                    
                    // Shows the server's message when it is non-blank, or a generic failure
                    // message otherwise.
                    await Application.Current.MainPage.DisplayAlert("Editar perfil", string.IsNullOrWhiteSpace(response.ErrorResponse?.Message) ? "No se pudieron guardar los datos" : response.ErrorResponse?.Message, "Ok");
                }
            }
            catch (Exception)
            {
                IsDoingTask = false;
            }
            finally
            {
                // Runs on every exit from the try, including the early returns, so IsDoingTask is
                // left false.
                IsDoingTask = false;
            }
        }

        /// <summary>
        /// Runs the same three name checks as ExecuteEditCommand and also requires a gender other
        /// than None. It shows an alert and returns false at the first failing check, or true when
        /// all pass.
        /// </summary>
        private async Task<bool> CanEdit()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                await Application.Current.MainPage.DisplayAlert("Editar perfil", "Nombre no puede estar vacio", "Ok");
                Name = AppMobileSettings.UserName;
                return false;
            }
            if (string.IsNullOrWhiteSpace(FirstLastName))
            {
                await Application.Current.MainPage.DisplayAlert("Editar perfil", "Apellido paterno no puede estar vacio", "Ok");
                FirstLastName = AppMobileSettings.UserFatherLastName;
                return false;
            }
            if (string.IsNullOrWhiteSpace(LastName))
            {
                await Application.Current.MainPage.DisplayAlert("Editar perfil", "Apellido materno no puede estar vacio", "Ok");
                LastName = AppMobileSettings.UserMotherLastName;
                return false;
            }
            if (Gender == GenderCat.None)
            {
                await Application.Current.MainPage.DisplayAlert("Editar perfil", "Debes selecionar un género", "Ok");
                LastName = AppMobileSettings.UserMotherLastName;
                return false;
            }

            return true;
        }
    }
}
