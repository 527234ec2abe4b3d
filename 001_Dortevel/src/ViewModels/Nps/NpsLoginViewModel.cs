/*
 * Holds the store number typed on the NPS login screen. Once that number is non-blank, it is
 * copied into AppMobileSettings and the Shell is routed to the ticket page. Closing routes home
 * instead and stores nothing.
 */
using Dortevel.Services;
using Dortevel.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.ViewModels.Nps
{
    public class NpsLoginViewModel : BaseViewModel
    {
        string _storeNumber = "";

        public NpsLoginViewModel()
        {
            LoginStoreCommand = new Command(ExecuteLoginStoreCommand);
            OnCloseCommand = new Command(ExecuteCloseCommand);

        }

        /// <summary>
        /// Every appearance blanks the stored store and ticket numbers, so values from an earlier
        /// pass through the flow do not carry over. The bound StoreNumber field itself keeps its
        /// text.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            
            Helpers.AppMobileSettings.StoreNumber = "";
            Helpers.AppMobileSettings.TicketNumber = "";
            
        }

        public string StoreNumber
        {
            get => _storeNumber;
            set
            {
                SetProperty(ref _storeNumber, value);
            }
        }

        /// <summary>
        /// This property reads straight from settings and raises no change notification, so
        /// bindings only see the value at the moment they read it.
        /// </summary>
        public bool IsNPS
        {
            get => Helpers.AppMobileSettings.IsNPS;
        }

        public Command LoginStoreCommand { get; }
        public Command OnCloseCommand { get; }

        async void ExecuteLoginStoreCommand(object obj)
        {
            // Whitespace-only input counts as missing, and the settings value is left blank by the
            // earlier OnAppearing.
            if(string.IsNullOrWhiteSpace(StoreNumber))
            {
                await Application.Current.MainPage.DisplayAlert("Mensaje", "Falta el número de tienda", "Ok");
                return;
            }

            Helpers.AppMobileSettings.StoreNumber = StoreNumber;       
            await Shell.Current.GoToAsync("//nps_ticket");
        }
        async void ExecuteCloseCommand(object obj)
        {
            await Shell.Current.GoToAsync("//home");      
        }
    }
}
