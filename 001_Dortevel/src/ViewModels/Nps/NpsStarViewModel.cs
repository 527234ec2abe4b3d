/*
 * Shows the star rating page: on each appearance it resets the rating, fetches the survey score
 * record and stores the store name, logos and score id in AppMobileSettings for the later pages.
 * Tapping a star sets StarOption, whose setter writes the value to settings and pushes the
 * follow-up page that matches the rating. The option and free-text pages read the stored values
 * when they submit. A failed score request falls back to test store values and a zero score id.
 */
using System.Threading.Tasks;
using Dortevel.Helpers;
using Dortevel.ViewModels.Base;
using Dortevel.Views.Nps;
using LanbeLia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace Dortevel.ViewModels.Nps
{
    public class NpsStarViewModel : BaseViewModel
    {
        private int _starOption;
        private string _tiendaLogo = "";
        private string _tiendaNombre = "";

        public NpsStarViewModel()
        {
            OnStarCommand = new Command<string>(ExecuteStarCommand);
            OnBackCommand = new Command(ExecuteBackCommand);
            OnCloseCommand = new Command(ExecuteCloseCommand);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            LoadDataAsync();
        }

        public string TiendaLogo
        {
            get { return _tiendaLogo; }
            set
            {
                SetProperty(ref _tiendaLogo, value);
            }
        }

        public string TiendaNombre
        {
            get { return _tiendaNombre; }
            set
            {
                SetProperty(ref _tiendaNombre, value);
            }
        }

        public bool StarNps
        {
            get { return true; }
        }

        public int StarOption
        {
            get { return _starOption; }
            set
            {
                // SetProperty reports whether the value changed, so tapping the star that is
                // already selected neither refreshes the text nor navigates again.
                if (SetProperty(ref _starOption, value))
                {
                    OnPropertyChanged("CalificacionTexto");
                    OnStarChanged();
                }
            }
        }

        public string CalificacionTexto
        {
            get {
                switch (StarOption)
                {
                    case 1: return "TERRIBLE";
                    case 2: return "MAL";
                    case 3: return "DECEPCIONADO";
                    case 4: return "BIEN PERO TUVE UN PROBLEMA";
                    case 5: return "EXCELENTE";
                }
                return "";
            }
        }

        public Command OnStarCommand { get; }

        public Command OnBackCommand { get; }

        public Command OnCloseCommand { get; }

        /// <summary>
        /// The command parameter is a digit string; "3" becomes 3, and the setter then opens the
        /// option page.
        /// </summary>
        private void ExecuteStarCommand(string opt)
        {
            StarOption = int.Parse(opt);
        }

        /// <summary>
        /// The work runs on a thread-pool task, so both navigations are sent back to the main
        /// thread before they touch Shell.
        /// </summary>
        private void OnStarChanged()
        {
            Task.Run(async () =>
            {
                // Written for every value, including the 0 set on load, so later pages always see
                // the latest rating.
                AppMobileSettings.StarOpcion = StarOption;
                // Ratings 1 to 3 open the category option page and 4 to 5 open the other follow-up
                // page; 0 and any other value store the rating without navigating.
                if (StarOption >= 1 && StarOption <= 3)
                {
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        await Shell.Current.Navigation.PushAsync(new StarOptions123Page());
                    });
                }
                else if (StarOption >= 4 && StarOption <= 5)
                {
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        await Shell.Current.Navigation.PushAsync(new StarOptions45Page());
                    });
                }
            });
        }

        private async void LoadDataAsync()
        {
            // Going from 0 to a star is always a change, so after returning to this page the same
            // star can be tapped again and still navigates.
            StarOption = 0;

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Application.Current.MainPage.DisplayAlert("Mensaje", "No hay conexión a internet", "Ok");
                return;
            }

            try
            {
                var response = await SessionManager.Instance.GetNPS_Score();
                if (response.IsSuccess == false)
                {
                    throw new System.Exception("Error");
                }

                // A missing record gives 0, which the later phone sends treat as having no score
                // id.
                AppMobileSettings.NpsScoreId = response.SuccessResponse?.Id ?? 0;

                // Blank store fields fall back to default names: "NOMBRE TIENDA" for the name,
                // "home_blue" for the black logo and "home_white" for the white one.
                var tiendaNombre = string.IsNullOrWhiteSpace(response.SuccessResponse?.Store) ? "NOMBRE TIENDA" : response.SuccessResponse?.Store;
                AppMobileSettings.TiendaNombre = tiendaNombre;
                TiendaNombre = tiendaNombre;

                var tiendaLogoNegro = string.IsNullOrWhiteSpace(response.SuccessResponse?.StoreLogoBlack) ? "home_blue" : response.SuccessResponse?.StoreLogoBlack;
                AppMobileSettings.TiendaLogoNegro = tiendaLogoNegro;
                TiendaLogo = tiendaLogoNegro;

                AppMobileSettings.TiendaLogoBlanco = string.IsNullOrWhiteSpace(response.SuccessResponse?.StoreLogoWhite) ? "home_white" : response.SuccessResponse?.StoreLogoWhite;

                // Only warns; the page stays open and the stars can still be tapped.
                if (Device.Idiom == TargetIdiom.Phone && AppMobileSettings.NpsScoreId == 0)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "Lo sentimos, no se puede crear la encuenta en estos momentos.", "Ok");
                    return;
                }
            }
            catch
            {
                // This fallback updates only the displayed name and logo; the AppMobileSettings
                // store values keep whatever they held before.
                AppMobileSettings.NpsScoreId = 0;

                TiendaNombre = "NOMBRE TIENDA PRUEBA";
                TiendaLogo = "home_blue";
            }
        }

        private async void ExecuteCloseCommand(object obj) 
        {
            // Pops a single page, unlike the other survey pages, which pop to the root.
            await Shell.Current.Navigation.PopAsync();
            await App.SaveOnClose();
            AppMobileSettings.IsOpenNPS = false;
        }

        /// <summary>
        /// Like close, back also clears the open-survey flag.
        /// </summary>
        private async void ExecuteBackCommand(object obj)
        {
            await Shell.Current.Navigation.PopAsync();
            await App.SaveOnClose();
            AppMobileSettings.IsOpenNPS = false;
        }
    }
}
