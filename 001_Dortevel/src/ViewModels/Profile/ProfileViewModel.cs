/*
 * Backs the profile page. It shows the signed-in user's name, last name, email and birthday, saves
 * edits to them, and signs the user out. On first appearance LoadProfileData fills the fields from
 * AppSettings and then, when online, overwrites them from SessionManager.GetProfile and writes the
 * results back to the settings. _currentUsername and _currentLastname hold the last loaded or
 * saved names; CanExecuteSave and the unfocus commands compare the bound fields with them, so a
 * save follows only a change. The Date setter raises dateSelected, which makes a save send the
 * birthday as well, and the load code clears that flag after setting Date itself.
 */
using FFImageLoading.Forms;
using Dortevel.Enums;
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Services;
using Dortevel.Views;
using Dortevel.Views.Login;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Dortevel.Views.Navigation;



namespace Dortevel.ViewModels.Profile
{
    public class ProfileViewModel : ViewModels.Base.BaseViewModel
    {
        /// <summary>
        /// Baseline name from the last load or successful save, compared with UserName to decide
        /// whether anything needs saving.
        /// </summary>
        private string _currentUsername;

        private string _currentLastname;

        private string _userAvatar;

        private string _userName;

        private string _userBirthDay;

        private string _userLastName;

        private string _userEmail;

        private CommandExtended _onSaveCommand;

        private CommandExtended _onSignOffCommand;

        private CommandExtended _onUserVoiceCommand;

        private CommandExtended _onPrivacyNoticeCommand;

        private CommandExtended _onTermsAndConditionsCommand;

        private CommandExtended _onEmailCommand;

        private CommandExtended _onPhonenumberCommand;

        private CommandExtended _onPhonenumberLocalCommand;

        private CommandExtended _onUsernameUnfocusedCommand;

        private CommandExtended _onUserlastnameUnfocusedCommand;

        private CommandExtended _changePasswordCommand;

        private DateTime _minDate;

        private DateTime _maxDate;

        /// <summary>
        /// Set true only by the Date setter when the value really changes, and cleared by the
        /// constructor, OnAppearing and the load. ExecuteSaveCommand uses it to choose between
        /// EditProfileDate and EditProfile.
        /// </summary>
        private bool dateSelected;

        /// <summary>
        /// SetFocus and ReleaseFocus are optional callbacks invoked around birthday updates during
        /// the load. They are null-checked, so the view may leave them unset.
        /// </summary>
        public Action SetFocus;

        public Action ReleaseFocus;

        /// <summary>
        /// Makes LoadProfileData run only on the first OnAppearing of this instance.
        /// </summary>
        private bool alredyLoaded;

        private DateTime _date = DateTime.Now;

        /// <summary>
        /// Comes from the server flag PuedeActualizarFechaNacimiento and is set false after a
        /// birthday save succeeds.
        /// </summary>
        private bool _CanchangeData;

        private bool _CanchangeEmailData;

        #region Constructors / Destructors

        /// <summary>
        /// UserBirthDay starts as placeholder text until LoadProfileData replaces it. MinDate and
        /// MaxDate allow picking from 80 years before now up to 13 years before now; the date
        /// picker keeps its date inside them, so they are set before any birthday is shown.
        /// </summary>
        public ProfileViewModel()
        {
            this.PageName = "Perfil";
            this.UserBirthDay = "Fecha de Cumpleaños";
            DateTime now = DateTime.Now;
            now = now.ToLocalTime();
            this.MinDate = now.AddYears(-80);
            now = DateTime.Now;
            now = now.ToLocalTime();
            this.MaxDate = now.AddYears(-13);
            // The stored birthday is read as dd-MM-yyyy, so "05-03-1990" becomes 5 March 1990. A
            // value that fails to parse is ignored and Date stays at the current time. Assigning
            // Date raises dateSelected, which is why the flag is cleared afterwards.
            if (!string.IsNullOrEmpty(AppSettings.GetProperty("UserBirthDay")))
            {
                try
                {
                    DateTime date = DateTime.ParseExact(AppSettings.GetProperty("UserBirthDay"), "dd-MM-yyyy", CultureInfo.InvariantCulture);
                    this.Date = date;
                }
                catch
                {
                }
            }
            dateSelected = false;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            if (!this.alredyLoaded)
            {
                this.alredyLoaded = true;
                this.LoadProfileData();
            }
            // Clearing the flag on every appearance means a date picked before leaving the page is
            // sent by a later save only if Date is changed again.
            dateSelected = false;
        }

        #endregion

        #region Getter / Setters

        public DateTime Date
        {
            get
            {
                return this._date;
            }
            set
            {
                // SetProperty returns true only when the value differs, so assigning the same date
                // again does not mark it as selected.
                if (base.SetProperty<DateTime>(ref this._date, value, "Date", null))
                {
                    this.dateSelected = true;
                }
            }
        }

        public DateTime MinDate
        {
            get
            {
                return this._minDate;
            }
            set
            {
                this._minDate = value;
                this.OnPropertyChanged("MinDate");
            }
        }

        public DateTime MaxDate
        {
            get
            {
                return this._maxDate;
            }
            set
            {
                this._maxDate = value;
                this.OnPropertyChanged("MaxDate");
            }
        }

        public string UserAvatar
        {
            get
            {
                return this._userAvatar;
            }
            set
            {
                if (this._userAvatar != value)
                {
                    this._userAvatar = value;
                    this.OnPropertyChanged("UserAvatar");
                }
            }
        }

        public string Token
        {
            get
            {
                return AppSettings.GetProperty("DeviceToken");
            }
        }

        /// <summary>
        /// Inverse of CanchangeData for bindings; the CanchangeData setter raises both names.
        /// </summary>
        public bool CanchangeDataNotAvailable
        {
            get
            {
                return !this.CanchangeData;
            }
        }

        public bool CanchangeData
        {
            get
            {
                return this._CanchangeData;
            }
            set
            {
                this._CanchangeData = value;
                this.OnPropertyChanged("CanchangeData");
                this.OnPropertyChanged("CanchangeDataNotAvailable");
            }
        }

        public bool CanchangeEmailData
        {
            get
            {
                return this._CanchangeEmailData;
            }
            set
            {
                this._CanchangeEmailData = value;
                this.OnPropertyChanged("CanchangeEmailData");
            }
        }

        public string UserName
        {
            get
            {
                return this._userName;
            }
            set
            {
                if (this._userName != value)
                {
                    this._userName = value;
                    this.OnPropertyChanged("UserName");
                    // Re-evaluates CanExecuteSave, so the save command becomes enabled as soon as
                    // the name differs from the baseline.
                    this.OnSaveCommand.ChangeCanExecute();
                }
            }
        }

        public string UserBirthDay
        {
            get
            {
                return this._userBirthDay;
            }
            set
            {
                base.SetProperty<string>(ref this._userBirthDay, value, "UserBirthDay", null);
            }
        }

        public string UserLastName
        {
            get
            {
                // The getter capitalises the first letter. The baseline is taken from this getter
                // too, so a stored "perez" shows and compares as "Perez" without counting as an
                // edit.
                return this.FirstLetterToUpper(this._userLastName);
            }
            set
            {
                if (this._userLastName != value)
                {
                    this._userLastName = value;
                    this.OnPropertyChanged("UserLastName");
                    this.OnSaveCommand.ChangeCanExecute();
                }
            }
        }

        /// <summary>
        /// Returns an empty string for null. A one-character string is fully upper-cased, and a
        /// longer one has only its first character changed: "gómez" becomes "Gómez" and "a" becomes
        /// "A".
        /// </summary>
        public string FirstLetterToUpper(string str)
        {
            if (str == null)
                return string.Empty;
            if (str.Length > 1)
                return char.ToUpper(str[0]) + str.Substring(1);

            return str.ToUpper();
        }

        public string UserEmail
        {
            get
            {
                return this._userEmail;
            }
            set
            {
                if (this._userEmail != value)
                {
                    this._userEmail = value;
                    this.OnPropertyChanged("UserEmail");
                }
            }
        }

        public CommandExtended OnSaveCommand
        {
            get
            {
                return this._onSaveCommand ?? (this._onSaveCommand = new CommandExtended(new Func<Task>(this.ExecuteSaveCommand), new Func<bool>(this.CanExecuteSave)));
            }
        }

        public CommandExtended OnSignOffCommand
        {
            get
            {
                return this._onSignOffCommand ?? (this._onSignOffCommand = new CommandExtended(new Func<Task>(this.ExecuteSignOffCommand), new Func<bool>(this.CanExecuteSignOff)));
            }
        }

        public CommandExtended OnUserVoiceCommand
        {
            get
            {
                return this._onUserVoiceCommand ?? (this._onUserVoiceCommand = new CommandExtended(new Func<Task>(this.ExecuteUserVoiceCommand)));
            }
        }

        public CommandExtended OnPrivacyNoticeCommand
        {
            get
            {
                return this._onPrivacyNoticeCommand ?? (this._onPrivacyNoticeCommand = new CommandExtended(new Func<Task>(this.ExecutePrivacyNoticeCommand)));
            }
        }

        public CommandExtended OnTermsAndConditionsCommand
        {
            get
            {
                return this._onTermsAndConditionsCommand ?? (this._onTermsAndConditionsCommand = new CommandExtended(new Func<Task>(this.ExecuteTermsAndConditionsCommand)));
            }
        }

        public CommandExtended OnEmailCommand
        {
            get
            {
                return this._onEmailCommand ?? (this._onEmailCommand = new CommandExtended(new Func<Task>(this.ExecuteEmailCommand)));
            }
        }

        public CommandExtended OnPhonenumberCommand
        {
            get
            {
                return this._onPhonenumberCommand ?? (this._onPhonenumberCommand = new CommandExtended(new Func<Task>(this.ExecutePhonenumberCommand)));
            }
        }

        public CommandExtended OnPhonenumberLocalCommand
        {
            get
            {
                return this._onPhonenumberLocalCommand ?? (this._onPhonenumberLocalCommand = new CommandExtended(new Func<Task>(this.ExecutePhonenumberLocalCommand)));
            }
        }

        public CommandExtended OnUsernameUnfocusedCommand
        {
            get
            {
                return this._onUsernameUnfocusedCommand ?? (this._onUsernameUnfocusedCommand = new CommandExtended(new Func<Task>(this.ExecuteUsernameUnfocusedCommand)));
            }
        }

        public CommandExtended OnUserlastnameUnfocusedCommand
        {
            get
            {
                return this._onUserlastnameUnfocusedCommand ?? (this._onUserlastnameUnfocusedCommand = new CommandExtended(new Func<Task>(this.ExecuteUserlastnameUnfocusedCommand)));
            }
        }

        public CommandExtended OnChangePasswordCommand
        {
            get
            {
                return this._changePasswordCommand ?? (this._changePasswordCommand = new CommandExtended(new Func<Task>(this.ExecuteChangePasswordCommand)));
            }
        }

        /// <summary>
        /// The Date setter raises only "Date", so the load raises "DatePlace" explicitly after
        /// changing the date.
        /// </summary>
        public string DatePlace
        {
            get
            {
                return this.Date.ToString("dd-MM-yyyy");
            }
        }

        #endregion

        #region Metodos Auxiliares

        /// <summary>
        /// This is async void, and the outer catch swallows every exception. Local settings are
        /// applied first so the page shows data even offline, and the server values then replace
        /// them. When not logged in, the fields are cleared and only the default avatar is set.
        /// </summary>
        private async void LoadProfileData()
        {
            try
            {

                string idUser = AppMobileSettings.UserId;

                if (AppMobileSettings.IsLogin)
                {
                    this.UserName = AppSettings.GetProperty("UserName");
                    this.UserEmail = AppMobileSettings.UserEmail;
                    this.UserLastName = AppSettings.GetProperty("UserLastName");
                    this.UserAvatar = "imgPerfilGreen";
                    try
                    {
                        // The raw stored text is shown first. If it parses as dd-MM-yyyy it is
                        // reshown as dd/MM/yyyy, for example "05-03-1990" becomes "05/03/1990";
                        // otherwise the raw text stays.
                        this.UserBirthDay = AppSettings.GetProperty("UserBirthDay");
                        try
                        {
                            SetFocus?.Invoke();
                            var date = DateTime.ParseExact(AppSettings.GetProperty("UserBirthDay"), "dd-MM-yyyy", CultureInfo.InvariantCulture);
                            this.UserBirthDay = date.ToString("dd/MM/yyyy");
                            ReleaseFocus?.Invoke();
                        }
                        catch
                        {
                        }

                        // An empty stored birthday sets the UserProfileGotLastName flag to false.
                        if (string.IsNullOrEmpty(this.UserBirthDay))
                        {
                            AppSettings.SetBoleanProperty("UserProfileGotLastName", false);
                        }

                    }
                    catch
                    {
                    }

                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        await Application.Current.MainPage.DisplayAlert("Alerta", "No hay conexión a internet", "Ok");
                    }
                    else
                    {
                        this.IsBusy = true;


                        try
                        {
                            var data = await SessionManager.Instance.GetProfile(idUser);
                            // Only the first profile record in the reply is used.
                            if (data.Item2 != null && (data.Item2.Count() > 0))
                            {
                                this.UserName = data.Item2[0].Name;
                                this.UserEmail = data.Item2[0].Email;
                                this.UserLastName = data.Item2[0].LastName;
                                string birthday = data.Item2[0].BirthDay;
                                this.CanchangeData = data.Item2[0].PuedeActualizarFechaNacimiento;
                                // Three formats are tried in turn: yyyyMMdd, then dd-MM-yyyy, then
                                // dd/MM/yyyy. For example, "19900305" matches the first. If none
                                // matches, auxDate keeps the current time, and that value is what
                                // gets stored.
                                if (!string.IsNullOrEmpty(birthday))
                                {
                                    try
                                    {
                                        DateTime auxDate = DateTime.Now;

                                        try
                                        {
                                            auxDate = DateTime.ParseExact(birthday, "yyyyMMdd", CultureInfo.InvariantCulture);
                                        }
                                        catch
                                        {
                                            try
                                            {
                                                auxDate = DateTime.ParseExact(birthday, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                                            }
                                            catch
                                            {
                                                try
                                                {
                                                    auxDate = DateTime.ParseExact(birthday, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }

                                        SetFocus?.Invoke();
                                        // The birthday is stored as dd-MM-yyyy, the format the
                                        // constructor and the local load read, and shown as
                                        // dd/MM/yyyy. Setting Date raises dateSelected, so the
                                        // flag is cleared at once to keep the loaded birthday from
                                        // being sent as a user edit.
                                        AppSettings.SetProperty("UserBirthDay", auxDate.ToString("dd-MM-yyyy"));
                                        this.UserBirthDay = auxDate.ToString("dd/MM/yyyy");
                                        this.Date = auxDate;
                                        dateSelected = false;
                                        OnPropertyChanged("Date");
                                        OnPropertyChanged("DatePlace");
                                        ReleaseFocus?.Invoke();

                                    }
                                    catch (Exception )
                                    {

                                    }
                                    // This block parses only dd-MM-yyyy. For such a birthday it
                                    // writes the same values again; for any other format it throws
                                    // and is ignored.
                                    try
                                    {

                                        SetFocus?.Invoke();
                                        var date = DateTime.ParseExact(birthday, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                                        AppSettings.SetProperty("UserBirthDay", date.ToString("dd-MM-yyyy"));
                                        this.UserBirthDay = date.ToString("dd/MM/yyyy");
                                        ReleaseFocus?.Invoke();

                                    }
                                    catch
                                    {

                                    }
                                   
                                }
                                // The last name is saved from the getter, so its capitalised form
                                // is what gets stored.
                                AppSettings.SetProperty("UserLastName", this.UserLastName);
                                AppSettings.SetBoleanProperty("UserProfileGotLastName", true);

                            }
                        }
                        catch
                        {
                        }
                        this.IsBusy = false;
                    }
                }
                else
                {
                    this.UserName = string.Empty;
                    this.UserLastName = string.Empty;
                    this.UserEmail = string.Empty;
                    this.UserAvatar = "imgPerfilGreen";
                }

                // The setting key is read as spelled. When that flag is set, the avatar is
                // replaced by the stored picture URL.
                if (AppSettings.GetBoleanProperty("IsFacebbokLoginIn"))
                {

                    this.UserAvatar = AppSettings.GetProperty("UrlPicture");
                }

                // The baselines are taken after both the local and the server values are applied,
                // so freshly loaded data never enables the save command.
                this._currentUsername = this.UserName;
                this._currentLastname = this.UserLastName;

            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// The whole string must match. The local part is either quoted or built from letters,
        /// digits and allowed symbols, with no leading, trailing or doubled dot. The domain is
        /// either a bracketed dotted-quad or dot-separated labels ending in a 2 to 24 character
        /// label. A null argument makes Match throw ArgumentNullException.
        /// </summary>
        public bool VerifyEmail(string email)
        {
            var regex = new Regex(@"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                                  @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$");

            return regex.Match(email).Success;
        }


        private bool CanExecuteSave()
        {
            bool flag;
            // True when either the name or the last name differs from its baseline; a changed
            // birthday alone does not enable the command.
            if (this._currentUsername != this.UserName)
            {
                flag = true;
            }
            else if (this._currentLastname != this.UserLastName)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Offline, an alert is shown before IsBusy is touched. A save succeeds only when both
        /// Item1 and Item2 are true. On success the names go to AppSettings and become the new
        /// baselines, which disables the command again. IsBusy stays true for one more second after
        /// the reply, whether or not the save succeeded.
        /// </summary>
        private async Task ExecuteSaveCommand()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "No hay conexión a internet", "Ok");
                return;
            }
            this.IsBusy = true;
            string userId = AppMobileSettings.UserId;
            bool responseSuccess = false;
           
            if (dateSelected)
            {
                var response = await SessionManager.Instance.EditProfileDate(userId, this.UserName, this.UserLastName, this.Date);
                if (response.Item1 && response.Item2)
                {
                    // After a successful date save, CanchangeData is set false and the shown
                    // birthday is rewritten as dd/MM/yyyy from Date.
                    this.CanchangeData = false;
                    responseSuccess = true;
                    this.UserBirthDay = this.Date.ToString("dd/MM/yyyy");
                }
            }

            else
            {
                var response = await SessionManager.Instance.EditProfile(userId, this.UserName, this.UserLastName);
                if (response.Item1 && response.Item2)
                {
                    responseSuccess = true;
                }
            }

            if (responseSuccess)
            {
                AppSettings.SetProperty("UserName", this.UserName);
                AppSettings.SetProperty("UserLastName", this.UserLastName);
                this._currentUsername = this.UserName;
                this._currentLastname = this.UserLastName;
                this.OnSaveCommand.ChangeCanExecute();
            }
            await Task.Delay(TimeSpan.FromSeconds(1));
            this.IsBusy = false;
        }

        private async Task ExecuteUsernameUnfocusedCommand()
        {
            // Leaving the field saves only when the name differs from its baseline. This runs the
            // full save, so a selected date is sent too.
            if (this._currentUsername != this.UserName)
            {
                await this.ExecuteSaveCommand();
            }
        }

        private async Task ExecuteUserlastnameUnfocusedCommand()
        {
            if (this._currentLastname != this.UserLastName)
            {
                await this.ExecuteSaveCommand();
            }
        }

        private bool CanExecuteSignOff()
        {
            return true;
        }

        private async Task ExecuteChangePasswordCommand()
        {


            // Reads the login type from AppMobileSettings. Such users get an alert instead of the
            // change-password page.
            if (AppMobileSettings.IsFacebookLoginIn)
            {
                await Application.Current.MainPage.DisplayAlert("Dortevel", "Lo sentimos, ha iniciado sesión usando Facebook, no es posible cambiar su contraseña", "Ok");

            }
            else
            {
                await NavigationPageHelper.Instance.PushAsync(new ChangePasswordPage(), true);
            }
        }

        private async Task ExecuteSignOffCommand()
        {
            try
            {
                // A Facebook session must be logged out through the platform manager, and that
                // needs a connection. Offline, the method returns before any stored data is
                // cleared.
                if (AppSettings.GetBoleanProperty("IsFacebbokLoginIn"))
                {

                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        await Application.Current.MainPage.DisplayAlert("Error", "No hay conexión a internet", "Ok");
                        return;
                    }



                    DependencyService.Get<IFacebookManager>().Logout();
                    AppSettings.SetBoleanProperty("IsFacebbokLoginIn", false);
                    AppSettings.SetBoleanProperty("IsLoginIn", false);


                }
                else
                {

                    if (AppSettings.GetBoleanProperty("IsLoginIn"))
                    {
                        AppSettings.SetBoleanProperty("IsLoginIn", false);
                    }
                }

                // Stored user data is blanked and both game high scores are reset to "0", so the
                // next sign-in starts from empty settings.
                AppSettings.SetProperty("UserName", string.Empty);
                AppSettings.SetProperty("UserLastName", string.Empty);
                AppSettings.SetProperty("IdUser", string.Empty);
                AppSettings.SetProperty("Email", string.Empty);
                AppSettings.SetProperty("UrlPicture", string.Empty);
                AppSettings.SetProperty("Password", string.Empty);
                AppSettings.SetProperty("UserBarCode", string.Empty);
                AppSettings.SetProperty("UserBirthDay", string.Empty);
                AppSettings.SetProperty("HighestScoreConito", "0");
                AppSettings.SetProperty("HighestScoreFlappyBird", "0");

                // The modal is popped first, then the stack is popped to root. After that the
                // first InitializePage in the stack is sent to the login page; where none stands
                // (the Shell app), the session is closed with App.LogOut.
                await Helpers.NavigationPageHelper.Instance.PopModalAsync();
                await Helpers.NavigationPageHelper.Instance.PopToRootAsync();

                
                var pages = App.AppNavigation?.NavigationStack?.ToList();

                foreach (Page page in pages)
                {
                    if (page is InitializePage)
                    {
                        var homeView = page.BindingContext as ViewModels.Navigation.InitializeViewModel;
                        homeView.Navigate(ViewModels.Navigation.PageNavigation.Login);
                        return;
                    }
                }
                await App.LogOut();
            }
            catch (Exception )
            {
            }
        }

        private async Task ExecuteUserVoiceCommand()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "No hay conexión a internet", "Ok");
                return;
            }
            // The link is opened through the platform IUserTools service on a background task,
            // after the connectivity check.
            await Task.Run(() =>
            {
                DependencyService.Get<IUserTools>().OpenLink("http://www.shop-experience.example");

            });
        }

        private async Task ExecutePrivacyNoticeCommand()
        {
            // Pushes the shared content page set to its policy mode; the terms command below uses
            // the same page in its terms mode.
            await Helpers.NavigationPageHelper.Instance.PushAsync(new WeldevanContentPage(ContentWeldevan.Policy), true);
        }

        private async Task ExecuteTermsAndConditionsCommand()
        {
            await Helpers.NavigationPageHelper.Instance.PushAsync(new WeldevanContentPage(ContentWeldevan.Terms), true);
        }

        private async Task ExecuteEmailCommand()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "No hay conexión a internet", "Ok");
                return;
            }
            // Opens a mail composer through IUserTools with a fixed recipient and subject. This
            // command checks connectivity first; the phone commands below do not.
            await Task.Run(() =>
            {
                DependencyService.Get<IUserTools>().SendEmail(new List<string> { "support@shop.example" }, null,  "", "Dortevel", null);
            });
        }

        private async Task ExecutePhonenumberCommand()
        {
            await Task.Run(() =>
            {
                // Dials the fixed number through IUserTools on a background task.
                DependencyService.Get<IUserTools>().CallPhoneNumber("018000000000");
            });
        }


        private async Task ExecutePhonenumberLocalCommand()
        {
            await Task.Run(() =>
            {
                DependencyService.Get<IUserTools>().CallPhoneNumber("55550100");
            });
        }
        #endregion

    }
}
