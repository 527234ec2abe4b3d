/*
 * View model for a password reset screen. The user enters an email, and the send command validates
 * it and calls the session manager's reset request. The result is reported through alerts on the
 * main page. On success, and on cancel, it pops the page inside the topmost modal navigation page.
 * IsDoingTask blocks overlapping sends, while IsBusy covers only the request itself.
 */
namespace Dortevel.ViewModels.Login
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Dortevel.Helpers;
    using Dortevel.Model;
    using Dortevel.Services;
    using Dortevel.ViewModels.Base;
    using Xamarin.Forms;

    public class PasswordRecoveryViewModel : BaseViewModel
    {
        string _email;
        CommandExtended _cancelCommand;
        CommandExtended _sendCommand;
        bool _isDoingTask;

        public PasswordRecoveryViewModel()
        {
            PageName = "Reset Password";
        }

        public bool IsDoingTask
        {
            get
            {
                return _isDoingTask;
            }
            set
            {
                SetProperty(ref _isDoingTask, value);
            }
        }

        public CommandExtended CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new CommandExtended(ExecutCancelCommand));

        public CommandExtended SendCommand =>
            _sendCommand ?? (_sendCommand = new CommandExtended(ExecutSendCommand));

        public string EmailAddress
        {
            get => _email;

            set
            {
                if (_email != value)
                {
                    _email = value.ToLower();
                    OnPropertyChanged();
                }
            }
        }

        async Task ExecutSendCommand()
        {
            // Only the call that set IsDoingTask may clear it, so a call that returns at the guard
            // leaves a running request's flag alone.
            bool started = false;
            try
            {
                string error = String.Empty;
                var Alert = Application.Current.MainPage;
                if (!Helper.ValidateEmail(EmailAddress, out error))
                {
                    await Alert.DisplayAlert("Error", error, "Ok");
                    return;
                }

                // The guard comes after validation. A repeated tap with an invalid address still
                // shows the error, while a valid one returns silently during a running request.
                if (IsDoingTask)
                    return;

                
                IsDoingTask = true;
                started = true;
                IsBusy = true;

                // Item1 is the success flag and Item2 carries the error list read on failure.
                var res = await SessionManager.Instance.GetResetPasswordV2(EmailAddress);
                // Cleared here only on normal completion; if the request throws, the outer catch
                // clears it instead.
                IsBusy = false;

                if (res.Item1)
                {
                    await Application.Current.MainPage.DisplayAlert("Recuperar Contraseña", "Recibiras un email con una contraseña temporal", "Ok");

                    try
                    {
                        // Alert is reused to hold the top modal page. A failed cast or pop is
                        // swallowed, so the success path still ends quietly.
                        Alert = App.AppNavigation.ModalStack[App.AppNavigation.ModalStack.Count - 1];
                        await (Alert as NavigationPage).PopAsync();


                    }
                    catch
                    {
                    }
                }
                else
                {
                    try
                    {
                        // Only the first error's Descripcion is shown. A null or empty list shows
                        // no alert at all.
                        if (res.Item2.Errors != null && res.Item2.Errors.Count > 0)
                        {
                            ErrorResetPass dosErr = res.Item2.Errors.FirstOrDefault();
                            await Application.Current.MainPage.DisplayAlert("Error", dosErr.Descripcion, "Ok");
                        }
                    }
                    catch
                    {
                        await Application.Current.MainPage.DisplayAlert("Error", "Su contraseña no puede ser recuperada por el momento", "Ok");
                    }

                }
            }
            catch (Exception)
            {
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert("Error", "Su contraseña no puede ser recuperada por el momento", "Ok");

            }
            finally
            {
                // This clears the flag on every path of the call that started the request, so the
                // command is never left blocked.
                if (started)
                    IsDoingTask = false;
            }

        }

        async Task ExecutCancelCommand()
        {
            // This expects the topmost modal page to be a NavigationPage.
            await (App.AppNavigation.ModalStack[App.AppNavigation.ModalStack.Count - 1] as NavigationPage).PopAsync();
        }
    }
}
