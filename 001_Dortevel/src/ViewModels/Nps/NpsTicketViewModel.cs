/*
 * Takes the purchase ticket number that opens a survey score on the server. Each appearance clears
 * the ticket in both the field and AppMobileSettings. The submit command checks the input and
 * connectivity and creates the score through SessionManager. It stores the ticket in settings only
 * when the call succeeds. A private flag blocks repeated submits while one is in progress.
 */
using System;
using Dortevel.Helpers;
using Dortevel.ViewModels.Base;
using LanbeLia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dortevel.ViewModels.Nps
{
    public class NpsTicketViewModel : BaseViewModel
    {
        /// <summary>
        /// Reentrancy guard for the submit command; every exit path below resets it to false.
        /// </summary>
        private bool isLoading;
        private string _ticketNumber = "";
        private string _tiendaNombre = "";

        public NpsTicketViewModel()
        {
            OnTicketNumberCommand = new Command(ExecuteOnTicketNumberCommand);
            OnCloseCommand = new Command(ExecuteCloseCommand);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            AppMobileSettings.TicketNumber = "";
            TicketNumber = "";
        }

        public string TicketNumber
        {
            get { return _ticketNumber; }
            set { SetProperty(ref _ticketNumber, value); }
        }

        public string TiendaNombre
        {
            get { return _tiendaNombre; }
            set {  SetProperty(ref _tiendaNombre, value); }
        }

        public bool IsNPS
        {
            get { return AppMobileSettings.IsNPS; }
        }

        public Command OnTicketNumberCommand { get; }

        public Command OnCloseCommand { get; }

        private async void ExecuteOnTicketNumberCommand(object obj)
        {
            if (isLoading)
            {
                return;
            }
            else
            {
                isLoading = true;
            }

            if (string.IsNullOrWhiteSpace(TicketNumber))
            {
                await Application.Current.MainPage.DisplayAlert("Mensaje", "Falta el número de ticket", "Ok");
                isLoading = false;
                return;
            }

            // Rejects fewer than four characters but allows longer input, so "12345" passes this
            // check.
            if (TicketNumber.Length < 4)
            {
                await Application.Current.MainPage.DisplayAlert("Mensaje", "El número de ticket debe ser de 4 dígitos", "Ok");
                isLoading = false;
                return;
            }

            // The value must also fit in an int: "0042" passes, while "12a4" or "99999999999" (too
            // large for int) is rejected.
            if (!int.TryParse(TicketNumber, out _))
            {
                await Application.Current.MainPage.DisplayAlert("Mensaje", "El número de ticket no es correcto", "Ok");
                isLoading = false;
                return;
            }

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Application.Current.MainPage.DisplayAlert("Mensaje", "No hay conexión a internet", "Ok");
                isLoading = false;
                return;
            }

            try
            {
                // On tablets the card number and user id are overwritten in settings, so the
                // create call is sent with an empty card and user "0".
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    AppMobileSettings.VirtualCardNumber = "";
                    AppMobileSettings.UserId = "0";
                }

                var response = await SessionManager.Instance.NPS_CreateScore(
                    TicketNumber,
                    AppMobileSettings.VirtualCardNumber,
                    AppMobileSettings.UserId);
                if (response.IsSuccess)
                {
                    // The page stays where it is on success; only the stored ticket changes.
                    AppMobileSettings.TicketNumber = TicketNumber;
                    isLoading = false;
                    return;
                }
            }
            catch (Exception) { }

            await Application.Current.MainPage.DisplayAlert("Error", "Lo sentimos, no se tiene acceso a la encuesta en estos momentos.", "Ok");
            isLoading = false;
        }

        private async void ExecuteCloseCommand(object obj)
        {
            // Absolute Shell route, so it replaces the whole navigation stack with the home route
            // instead of popping.
            await Shell.Current.GoToAsync("//home");
        }
    }
}
