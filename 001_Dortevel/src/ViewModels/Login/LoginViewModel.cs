/*
 * Drives the login screen: it validates and submits email/password credentials, starts Apple,
 * Google and Facebook sign-in through platform services, and routes each outcome to a shared
 * completion handler. Social sign-in runs in stages: a platform callback hands tokens to
 * AuthFirebaseManager, whose callback OnLoginOAuthCompleted exchanges the Firebase id token with
 * SessionManager and then calls OnLoginCompleted. Email login goes straight from
 * SessionManager.Login to OnLoginCompleted. Four IsDoing flags block re-entry while a login is
 * pending; they are set when a command starts and cleared either on an early failure or in the
 * shared handlers. On appearing, the view model also shows the walkthrough on first run and
 * replays a pending push notification stored in AppSettings.
 */
using System;
using System.Threading.Tasks;
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Model.Api;
using Xamarin.Forms;
using LanbeLia.Services;
using SessionManager = LanbeLia.Services.SessionManager;
using Dortevel.Views.Login;
using LanbeLia.Models;
using Dortevel.Services;
using Dortevel.Views.Walkthrough;
using Dortevel.Enums;
using System.Globalization;
using Dortevel.ViewModels.Base;
using Xamarin.AppleSignIn;

namespace Dortevel.ViewModels.Login
{
    public class LoginViewModel : BaseViewModel
    {
        private const string _noinfo = "Sin dato";

        /// <summary>
        /// Email and Password start as empty strings, so validation treats them as missing rather
        /// than null until the user types.
        /// </summary>
        private string _email = "";
        private string _password = "";
        private bool _showPassword;

        /// <summary>
        /// Backing fields for the command properties below; each command is created on first read
        /// and then reused, so bindings and the ChangeCanExecute calls in the Email and Password
        /// setters refer to the same instance.
        /// </summary>
        private Command _onShowPasswordCommand;
        private Command _onLoginCommand;
        private Command _onRecoverPasswordCommand;
        private Command _onRecoverAccountCommand;
        private Command _onCreateAccountCommand;
        private Command _onGuestLoginCommand;
        private Command _onLoginAppleCommand;
        private Command _onLoginFacebookCommand;
        private Command _onLoginGoogleCommand;
        private Command _onWalkthroughCommand;
        private AppleAccount _appleUser;

        /// <summary>
        /// Re-entry guards, one per login path. IsDoingLoginTask is cleared at the end of
        /// OnLoginCompleted; the three social flags are cleared in their callbacks' failure
        /// branches or in the finally block of OnLoginOAuthCompleted.
        /// </summary>
        private bool _isDoingLoginTask;
        private bool _isDoingAppleTask;
        private bool _isDoingFacebookTask;
        private bool _isDoingGoogleTask;

        /// <summary>
        /// Registers absolute Shell routes for the register and save-email pages, so they can be
        /// reached by route as well as by the PushAsync calls below.
        /// </summary>
        public LoginViewModel()
        {

            Routing.RegisterRoute("//login/register", typeof(RegisterPage));
            Routing.RegisterRoute("//login/saveemailpage", typeof(SaveEmailPage));

        }

        /// <summary>
        /// As an async void override, the caller does not wait for the walkthrough modal or the
        /// push-notification check to finish.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();

            // HasRunBefore is set before the awaited push, so a later OnAppearing will not push
            // the walkthrough again.
            if (!AppMobileSettings.HasRunBefore)
            {
                AppMobileSettings.HasRunBefore = true;

                await Shell.Current.Navigation.PushModalAsync(new WalkthroughMainPage(), true);
            }
            // The pending-push check runs on a thread-pool thread. The empty catch swallows any
            // exception, so a malformed stored value just shows nothing.
            await Task.Run(() =>
            {
                try
                {

                    if (AppSettings.GetBoleanProperty("NavigatetoPush"))
                    {
                        // Without a Title the method returns before clearing NavigatetoPush, so
                        // the notification stays pending for the next OnAppearing.
                        if (string.IsNullOrEmpty(AppSettings.GetProperty("Title")))
                        {
                            return;
                        }

                        // The flag is cleared before the category is parsed. For example, a
                        // category of "abc" fails TryParse, so nothing is shown and the
                        // notification is not retried.
                        AppSettings.SetBoleanProperty("NavigatetoPush", false);

                        if (int.TryParse(AppSettings.GetProperty("category"), out int categoriaInt))
                        {
                            // The integer is cast straight to the enum, so a value with no named
                            // member still reaches App.ShowMessage.
                            var category = (PushNotificationCategory)categoriaInt;


                            // App.ShowMessage touches the UI, so it is marshalled back to the main
                            // thread from inside the Task.Run body.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                App.ShowMessage(category, AppSettings.GetProperty("ID"), AppSettings.GetProperty("Title"), AppSettings.GetProperty("Message"));
                            });

                        }
                    }
                }
                catch { }

            });
        }

        /// <summary>
        /// Toggled by OnShowPasswordCommand; SetProperty raises a change notification only when the
        /// value actually flips.
        /// </summary>
        public bool ShowPassword
        {
            get => _showPassword;
            set => SetProperty(ref _showPassword, value);
        }
        public string Email
        {
            get => _email; set
            {
                // SetProperty returns true only on a real change, so setting the same text again
                // does not re-query the login command.
                if (SetProperty(ref _email, value))
                {
                    OnLoginCommand.ChangeCanExecute();
                }
            }
        }

        public string Password
        {
            get => _password; set
            {
                if (SetProperty(ref _password, value))
                {
                    OnLoginCommand.ChangeCanExecute();
                }
            }
        }

        public AppleAccount AppleUser
        {
            get => _appleUser; set
            {
                SetProperty(ref _appleUser, value);
            }
        }

        public bool IsDoingLoginTask
        {
            get => _isDoingLoginTask;
            set => SetProperty(ref _isDoingLoginTask, value);
        }

        public bool IsDoingAppleTask
        {
            get => _isDoingAppleTask;
            set => SetProperty(ref _isDoingAppleTask, value);
        }

        public bool IsDoingFacebookTask
        {
            get => _isDoingFacebookTask;
            set => SetProperty(ref _isDoingFacebookTask, value);
        }

        public bool IsDoingGoogleTask
        {
            get => _isDoingGoogleTask;
            set => SetProperty(ref _isDoingGoogleTask, value);
        }

        public bool IsAppleSigninAvailable
        {
            get
            {
#pragma warning disable CA1416
                return DependencyService.Get<IAppleSignInService>()?.IsAvailable ?? false;
#pragma warning restore CA1416
            }
        }

        #region Command

        public Command OnLoginCommand
        {
            get
            {
                return _onLoginCommand ?? (_onLoginCommand = new Command(
                    ExecuteLoginCommand));
            }
        }
        public Command OnLoginAppleCommand
        {
            get
            {
                return _onLoginAppleCommand ?? (_onLoginAppleCommand = new Command(
                    ExecuteLoginAppleCommand));
            }
        }

        public Command OnLoginGoogleCommand
        {
            get
            {
                return _onLoginGoogleCommand ?? (_onLoginGoogleCommand = new Command(
                    ExecuteLoginGoogleCommand));
            }
        }

        public Command OnLoginFacebookCommand
        {
            get
            {
                return _onLoginFacebookCommand ?? (_onLoginFacebookCommand = new Command(
                    ExecuteLoginFacebookCommand));
            }
        }

        public Command OnGuestLoginCommand
        {
            get
            {
                return _onGuestLoginCommand ?? (_onGuestLoginCommand = new Command(
                    ExecuteGuestLoginCommand));
            }
        }

        public Command OnRecoverPasswordCommand
        {
            get
            {
                return _onRecoverPasswordCommand ?? (_onRecoverPasswordCommand = new Command(
                    ExecuteRecoverPasswordCommand));
            }
        }

        public Command OnCreateAccountCommand
        {
            get
            {
                return _onCreateAccountCommand ?? (_onCreateAccountCommand = new Command(
                    ExecuteCreateAccountCommand));
            }
        }
        public Command OnWalkthroughCommand
        {
            get
            {
                return _onWalkthroughCommand ?? (_onWalkthroughCommand = new Command(
                    ExecuteWalkthroughCommand));
            }
        }

        public Command OnShowPasswordCommand
        {
            get
            {
                return _onShowPasswordCommand ?? (_onShowPasswordCommand = new Command(
                    ExecuteShowPasswordCommand));
            }
        }

        public Command OnRecoverAccountCommand
        {
            get
            {
                return _onRecoverAccountCommand ?? (_onRecoverAccountCommand = new Command(
                    ExecuteRecoverAccountCommand));
            }
        }


        #endregion

        #region Implementation

        /// <summary>
        /// Email/password login. Checks run in order: connectivity, field validation, then the
        /// re-entry guard. A second tap during a request can still show validation alerts, but it
        /// sends no second request.
        /// </summary>
        private async void ExecuteLoginCommand(object obj)
        {
            if (!App.IsInternetAvailable)
            {
                await Application.Current.MainPage.DisplayAlert("Internet", "No hay conexión a internet", "Ok");
                return;
            }
            if (!await CanExecuteLogin(null))
            {
                return;
            }

            if (IsDoingLoginTask)
            {
                return;
            }
            // Both flags are set before the await, so a tap that arrives during the request stops
            // at the guard above.
            IsDoingLoginTask = true;
            IsBusy = true;

            // IsBusy is cleared as soon as the server answers; IsDoingLoginTask is cleared later
            // by OnLoginCompleted.
            var response = await SessionManager.Instance.Login(Email, Password);
            IsBusy = false;
            if (response.IsSuccess)
            {
                // Credentials are stored in AppMobileSettings only after a successful login.
                AppMobileSettings.UserEmail = Email;
                AppMobileSettings.UserPassword = Password;
            }
            // The response goes to App.SaveLoginInfo whether or not the login succeeded. When
            // there is no error body, the null-conditional passes null as the message, and
            // OnLoginCompleted then shows its fallback text.
            App.SaveLoginInfo(response);
            OnLoginCompleted(LoginAsType.EmailAndPassword, response.IsSuccess, response.ErrorResponse?.Message);
        }

        private async void ExecuteGuestLoginCommand(object obj)
        {
            await App.LogInAsGuest();
        }
        private async void LogInAsGuest()
        {
            await App.LogInAsGuest();
        }

        /// <summary>
        /// Checks the fields in a fixed order, stops at the first problem and shows one alert for
        /// it. For example, Email "   " with an empty Password shows only the missing-email alert,
        /// because IsNullOrWhiteSpace treats whitespace-only input as missing. The format check
        /// runs last, and Helper.ValidateEmail supplies its alert text.
        /// </summary>
        private async Task<bool> CanExecuteLogin(object arg)
        {
            if (string.IsNullOrWhiteSpace(Email))
            {
                await Application.Current.MainPage.DisplayAlert("Iniciar sesión", "Falta capturar el correo", "Ok");
                return false;
            }

            if (string.IsNullOrWhiteSpace(Password))
            {
                await Application.Current.MainPage.DisplayAlert("Iniciar sesión", "Falta capturar la contraseña", "Ok");
                return false;
            }

            if (!Helper.ValidateEmail(Email, out string errorMessage))
            {
                await Application.Current.MainPage.DisplayAlert("Iniciar sesión", errorMessage, "Ok");
                return false;
            }

            return true;
        }

        private async void ExecuteRecoverPasswordCommand(object obj)
        {
            await Shell.Current.Navigation.PushAsync(new RecoverPasswordPage(), true);
        }
        private async void ExecuteCreateAccountCommand(object obj)
        {
            await Shell.Current.Navigation.PushAsync(new RegisterPage(), true);
        }

        private async void ExecuteRecoverAccountCommand(object obj)
        {
            await Shell.Current.Navigation.PushAsync(new RecoverAccountPage(), true);
        }

        /// <summary>
        /// Sets HasRunBefore so the first-run check in OnAppearing will not push the walkthrough a
        /// second time.
        /// </summary>
        private async void ExecuteWalkthroughCommand(object obj)
        {
            AppMobileSettings.HasRunBefore = true;
            await Shell.Current.Navigation.PushModalAsync(new WalkthroughMainPage(), true);
        }

        private void ExecuteShowPasswordCommand(object obj)
        {
            ShowPassword = !ShowPassword;
        }
        /// <summary>
        /// First stage of Apple login. IsDoingAppleTask stays true until OnAppleLoginComplete
        /// reports a failure or OnLoginOAuthCompleted finishes.
        /// </summary>
        private async void ExecuteLoginAppleCommand(object obj)
        {
            if (!App.IsInternetAvailable)
            {
                await Application.Current.MainPage.DisplayAlert("Internet", "No hay conexión a internet", "Ok");
                return;
            }
            if (IsDoingAppleTask)
            {
                return;
            }

            IsDoingAppleTask = true;

#pragma warning disable CA1416
            // The sign-in outcome arrives through the OnAppleLoginComplete callback, not as a
            // return value.
            await DependencyService.Get<IAppleSignInService>()?.SignInAsync(OnAppleLoginComplete);
#pragma warning restore CA1416
        }
        /// <summary>
        /// Second stage of Apple login, with three outcomes. An account with a UserId goes on to
        /// Firebase, a call with only a message shows that message, and anything else shows a
        /// generic failure. The two failure branches clear IsBusy and the Apple guard themselves,
        /// because no later handler runs for them.
        /// </summary>
        private async void OnAppleLoginComplete(AppleAccount appleUser, string message)
        {
            if (appleUser != null && !string.IsNullOrWhiteSpace(appleUser.UserId))
            {

                // Connectivity is checked again because time passes between starting the sign-in
                // and this callback.
                if (!App.IsInternetAvailable)
                {
                    IsBusy = false;
                    IsDoingAppleTask = false;
                    await Application.Current.MainPage.DisplayAlert("Internet", "No hay conexión a internet", "Ok");
                    return;
                }
                IsBusy = true;

                // The identity token and the access token both go to Firebase.
                // OnLoginOAuthCompleted continues the flow and clears the guard in its finally
                // block.
                await AuthFirebaseManager.Instance.LoginWithAppleAsync(appleUser.Idtoken, appleUser.AccessToken, OnLoginOAuthCompleted);
            }
            else if (!string.IsNullOrWhiteSpace(message))
            {
                IsBusy = false;
                IsDoingAppleTask = false;
                await Application.Current.MainPage.DisplayAlert("Inicio de sesión con apple id", message, "Ok");

            }
            else
            {
                IsBusy = false;
                IsDoingAppleTask = false;
                await Application.Current.MainPage.DisplayAlert("Inicio de sesión con apple id", "No se pudo iniciar sesión. Código 002.", "Ok");

            }

        }

        /// <summary>
        /// Google login follows the same two-stage pattern as Apple, but the manager's LogIn call
        /// is not awaited; the result arrives only through OnGoogleLoginCompleted.
        /// </summary>
        private async void ExecuteLoginGoogleCommand(object obj)
        {
            if (!App.IsInternetAvailable)
            {
                await Application.Current.MainPage.DisplayAlert("Internet", "No hay conexión a internet", "Ok");
                return;
            }
            if (IsDoingGoogleTask)
            {
                return;
            }

            IsDoingGoogleTask = true;
            DependencyService.Get<IGoogleManager>()?.LogIn(OnGoogleLoginCompleted);
        }
        private async void OnGoogleLoginCompleted(GoogleUser googleUser, string message)
        {
            // Unlike the Apple path, any non-null GoogleUser is accepted without a user-id check.
            if (googleUser != null)
            {
                if (!App.IsInternetAvailable)
                {
                    IsDoingGoogleTask = false;
                    await Application.Current.MainPage.DisplayAlert("Internet", "No hay conexión a internet", "Ok");
                    return;
                }
                IsBusy = true;

                // Hands off to the shared Firebase callback, which clears IsDoingGoogleTask when
                // it finishes.
                await AuthFirebaseManager.Instance.LoginWithGoogleAsync(googleUser.IdToken, googleUser.AccessToken, OnLoginOAuthCompleted);
            }
            else if (!string.IsNullOrWhiteSpace(message))
            {
                IsBusy = false;
                IsDoingGoogleTask = false;
                await Application.Current.MainPage.DisplayAlert("Inicio de sesión con google", message, "Ok");
            }
            else
            {
                IsBusy = false;
                IsDoingGoogleTask = false;
                await Application.Current.MainPage.DisplayAlert("Inicio de sesión con google", "No se pudo iniciar sesión. Código 002.", "Ok");
            }
        }
        /// <summary>
        /// Facebook login, with the same guard-then-callback pattern as Google.
        /// </summary>
        private async void ExecuteLoginFacebookCommand(object obj)
        {
            if (!App.IsInternetAvailable)
            {
                await Application.Current.MainPage.DisplayAlert("Internet", "No hay conexión a internet", "Ok");
                return;
            }
            if (IsDoingFacebookTask)
            {
                return;
            }

            IsDoingFacebookTask = true;
            DependencyService.Get<IFacebookManager>()?.Login(OnFacebookLoginComplete);
        }
        /// <summary>
        /// Only the Facebook callback wraps its work in try/catch. Any exception, including one
        /// from the Firebase call, clears IsBusy and the Facebook guard and shows a generic retry
        /// alert.
        /// </summary>
        private async void OnFacebookLoginComplete(FacebookUser facebookUser, string message)
        {
            try
            {
                if (facebookUser != null)
                {
                    if (!App.IsInternetAvailable)
                    {
                        IsBusy = false;
                        IsDoingFacebookTask = false;
                        await Application.Current.MainPage.DisplayAlert("Internet", "No hay conexión a internet", "Ok");
                        return;
                    }
                    IsBusy = true;

                    // Only the single Facebook token is sent to Firebase, with no separate id
                    // token.
                    await AuthFirebaseManager.Instance.LoginWithFacebookAsync(facebookUser.Token, OnLoginOAuthCompleted);
                }
                else if (!string.IsNullOrWhiteSpace(message))
                {
                    IsBusy = false;
                    IsDoingFacebookTask = false;
                    await Application.Current.MainPage.DisplayAlert("Inicio de sesión con facebook", message, "Ok");

                }
                else
                {
                    IsBusy = false;
                    IsDoingFacebookTask = false;
                    await Application.Current.MainPage.DisplayAlert("Inicio de sesión con facebook", "No se pudo iniciar sesión. Código 002.", "Ok");

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                IsBusy = false;
                IsDoingFacebookTask = false;
                await Application.Current.MainPage.DisplayAlert("Inicio de sesión con facebook", "No se pudo iniciar sesión, por favor intentlo luego.", "Ok");
            }
        }
        #endregion

        /// <summary>
        /// Shared end of every login path. On success it calls App.LogIn. On failure it calls
        /// App.LogOut, picks an alert title from loginAsType and shows errorMessage or a fallback.
        /// Callers invoke it without awaiting, so they resume at its first await while the rest
        /// runs later.
        /// </summary>
        private async void OnLoginCompleted(LoginAsType loginAsType, bool sucess, string errorMessage = "", string errorTitle = "")
        {
            IsBusy = false;

            if (sucess)
            {
                await App.LogIn();
            }
            else
            {
                await App.LogOut();

                // Any errorTitle passed in is overwritten here. For example, LoginAsType.Google
                // gives "Iniciar sesión con google en el server", while a type with no case keeps
                // "Iniciar sesión".
                errorTitle = "Iniciar sesión";
                switch (loginAsType)
                {
                    case LoginAsType.EmailAndPassword:
                        errorTitle = "Iniciar sesión en el server";
                        break;
                    case LoginAsType.Apple:
                        errorTitle = "Iniciar sesión con apple en el server";
                        break;
                    case LoginAsType.Google:
                        errorTitle = "Iniciar sesión con google en el server";
                        break;
                    case LoginAsType.Facebook:
                        errorTitle = "Iniciar sesión con facebook en el server";
                        break;
                    case LoginAsType.Firebase:
                        errorTitle = "Iniciar sesión.";
                        break;
                    default:
                        break;
                }

                IsBusy = false;
                // An empty or whitespace message falls back to the "Codigo -1" text, so a failure
                // always produces an alert.
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    await Application.Current.MainPage.DisplayAlert(errorTitle, errorMessage, "Ok");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(errorTitle, "No se pudo iniciar sesión. Codigo -1", "Ok");
                }

                /// Si este fallo que se debo al a autentificacion de firebase, cerramos su secion.
                if (AuthFirebaseManager.Instance.HasCurrentUser)
                {
                    AuthFirebaseManager.Instance.LogOut();
                }

            }

            // Reached on both success and failure, after the awaited LogIn or alert. This is the
            // only place IsDoingLoginTask is cleared.
            IsDoingLoginTask = false;
        }
        /// <summary>
        /// Final stage of every social login, called back by AuthFirebaseManager. It maps the
        /// Firebase provider id to a LoginAsType and a stored flag, then exchanges the Firebase id
        /// token through SessionManager.LoginOAuth. When the server asks for more data, it either
        /// completes the account with LoginOAuthExtra (Apple) or opens SaveEmailPage (other
        /// providers). Every path except the SaveEmailPage push ends in OnLoginCompleted.
        /// </summary>
        private async void OnLoginOAuthCompleted(FirebaseLoginResponse firebaseLoginResponse)
        {
            try
            {
                // A null response or an unsuccessful one takes the else branch below, with the
                // Firebase error text or the "Código 101" fallback.
                if (firebaseLoginResponse?.SuccessfullLogin ?? false)
                {
                    // Google is the default, so a provider id other than the three checked here is
                    // reported as Google and sets no flag. For example, "apple.com" gives
                    // LoginAsType.Apple and sets IsAppleLoginIn.
                    LoginAsType loginSocialNetworkType = LoginAsType.Google;
                    if (firebaseLoginResponse.UserLoggedIn?.ProviderId == "google.com")
                    {
                        loginSocialNetworkType = LoginAsType.Google;
                        AppMobileSettings.IsGoogleLoginIn = true;
                    }
                    else if (firebaseLoginResponse.UserLoggedIn?.ProviderId == "facebook.com")
                    {
                        loginSocialNetworkType = LoginAsType.Facebook;
                        AppMobileSettings.IsFacebookLoginIn = true;
                    }
                    else if (firebaseLoginResponse.UserLoggedIn?.ProviderId == "apple.com")
                    {
                        loginSocialNetworkType = LoginAsType.Apple;
                        AppMobileSettings.IsAppleLoginIn = true;
                    }
                    // The Firebase id token is the only credential passed to the server here.
                    var resp = await SessionManager.Instance.LoginOAuth(firebaseLoginResponse.UserLoggedIn?.IdToken);

                    try
                    {
                        if (!resp.IsSuccess)
                        {
                            // The server asks for more data either through IngresaDatos or through
                            // the EMAIL_NOT_AVAILABLE status. Any other failure falls through to
                            // the generic failure handling after this block.
                            if ((resp.ErrorResponse?.IngresaDatos ?? false) ||
                                resp.ErrorResponse?.StatusCode == "EMAIL_NOT_AVAILABLE")
                            {
                                // The token and display name are kept in AppMobileSettings, and
                                // the Apple branch below reads them back from there. A missing
                                // display name is stored as an empty string.
                                AppMobileSettings.IdTokenFirebase = firebaseLoginResponse.UserLoggedIn?.IdToken;
                                AppMobileSettings.FirebaseDisplayName = !String.IsNullOrEmpty(firebaseLoginResponse.UserLoggedIn.DisplayName) ? firebaseLoginResponse.UserLoggedIn.DisplayName : string.Empty;

                                // This reads the stored setting, which the provider check above
                                // sets for apple.com.
                                if (AppMobileSettings.IsAppleLoginIn)
                                {
                                    // Completes the account with fixed placeholder arguments and a
                                    // date 19 years after today, formatted with the es-MX
                                    // short-date pattern (day/month/year).
                                    var response = await SessionManager.Instance.LoginOAuthExtra(AppMobileSettings.IdTokenFirebase, AppMobileSettings.FirebaseDisplayName, " ", " ", DateTime.Now.AddYears(19).ToString("d", CultureInfo.CreateSpecificCulture("es-MX")), "-");
                                    if (response.IsSuccess)
                                    {
                                        App.SaveLoginInfo(response);
                                        // On success the message argument is never shown, because
                                        // OnLoginCompleted uses it only on failure. The return
                                        // skips the generic handling below, which would otherwise
                                        // run again with the first failed response.
                                        OnLoginCompleted(loginSocialNetworkType, response.IsSuccess, !string.IsNullOrWhiteSpace(response?.ErrorResponse?.Message) ? $"{"002"} {response?.ErrorResponse?.Message}" : "Error al iniciar sesión en el servidor, code : 001");
                                        return;
                                    }
                                    else
                                    {
                                        // The failure text is "005 " plus the server message, or
                                        // the "code : 004" text when the message is empty.
                                        OnLoginCompleted(loginSocialNetworkType, response.IsSuccess, !string.IsNullOrWhiteSpace(response?.ErrorResponse?.Message) ? $"{"005"} {response?.ErrorResponse?.Message}" : "Error al iniciar sesión en el servidor, code : 004");
                                        return;
                                    }

                                }
                                else
                                {
                                    IsBusy = false;
                                    // No OnLoginCompleted call here, so IsBusy is reset by hand.
                                    // The user is not logged in yet, and the Firebase session is
                                    // left open. The loading page is popped on the UI loop, so the
                                    // push waits a turn for it; otherwise it lands on that modal.
                                    await Task.Yield();
                                    await Shell.Current.Navigation.PushAsync(new SaveEmailPage(), true);
                                    return;
                                }

                            }
                        }
                    }
                    catch (Exception)
                    {
                        // An exception in the data-completion step is reported as a Firebase
                        // failure, using the Firebase error text or the "Código 99" fallback.
                        OnLoginCompleted(LoginAsType.Firebase, false, string.IsNullOrWhiteSpace(firebaseLoginResponse?.ErrorMessage) ? "Error al inciciar sesión. Código 99" : firebaseLoginResponse.ErrorMessage);
                        IsBusy = false;
                        return;
                    }



                    // Reached after a direct success, or after a failure that did not ask for more
                    // data.
                    if (resp.IsSuccess)
                    {
                        App.SaveLoginInfo(resp);
                        OnLoginCompleted(loginSocialNetworkType, resp.IsSuccess, string.IsNullOrWhiteSpace(resp?.ErrorResponse?.Message) ? "Error al iniciar sesión en el servidor, code : 001" : $"{"002"} {resp?.ErrorResponse?.Message}");
                    }
                    else
                    {
                        // For example, a server message "X" gives "005 X", and an empty message
                        // gives the "code : 004" text.
                        OnLoginCompleted(loginSocialNetworkType, resp.IsSuccess, string.IsNullOrWhiteSpace(resp?.ErrorResponse?.Message) ? "Error al iniciar sesión en el servidor, code : 004" : $"{"005"} {resp?.ErrorResponse?.Message}");
                    }
                }
                else
                {
                    OnLoginCompleted(LoginAsType.Firebase, false, string.IsNullOrWhiteSpace(firebaseLoginResponse?.ErrorMessage) ? "Error al inciciar sesión. Código 101" : firebaseLoginResponse.ErrorMessage);
                }
            }
            catch (Exception)
            {
                // Covers exceptions outside the inner try, such as one from
                // SessionManager.LoginOAuth, with the same "Código 99" fallback.
                OnLoginCompleted(LoginAsType.Firebase, false, string.IsNullOrWhiteSpace(firebaseLoginResponse?.ErrorMessage) ? "Error al inciciar sesión. Código 99" : firebaseLoginResponse.ErrorMessage);
                IsBusy = false;
            }
            finally
            {
                // All three social guards are cleared, whichever provider started the login. This
                // runs once OnLoginCompleted reaches its first await, not when it finishes.
                IsDoingAppleTask = false;
                IsDoingFacebookTask = false;
                IsDoingGoogleTask = false;
            }
        }
    }
}
