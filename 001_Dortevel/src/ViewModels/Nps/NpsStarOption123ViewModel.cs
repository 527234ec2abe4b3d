/*
 * Lets the user pick one complaint category and one or more of its options after a low star
 * rating, then sends them with the stored star value. On first appearance it fetches the
 * categories and, for each one, its options before adding it to Categories. Category taps select
 * exactly one category, and option taps toggle options inside the selected category. Sending
 * checks the choice, the phone score id and connectivity, posts the update, and moves on to the
 * final page only on a successful response. The star value and score id come from
 * AppMobileSettings, which the star page fills in earlier.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dortevel.Helpers;
using Dortevel.ViewModels.Base;
using Dortevel.Views.Nps;
using LanbeLia.Model;
using LanbeLia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Dortevel.ViewModels.Nps
{
    public class NpsStarOption123ViewModel : BaseViewModel
    {
        public NpsStarOption123ViewModel()
        {
            Categories = new ObservableCollection<NpsCategoryModel>();

            OnBackCommand = new Command(ExecuteBackCommand);
            OnCloseCommand = new Command(ExecuteCloseCommand);
            OnCategoryNpsCommand = new Command<int>(ExecuteOnCategoryNpsCommand);
            OnOptionCommand = new Command<int>(ExecuteOnOptionCommand);

            SendCommand = new Command(ExecuteSendCommand);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            LoadDataAsync();
        }

        public bool StarNps
        {
            // Always false here, unlike the star page, so a shared view can tell the pages apart.
            get { return false; }
        }

        public int StarOption
        {
            get { return AppMobileSettings.StarOpcion; }
        }

        public string CalificacionTexto
        {
            get
            {
                // StarOpcion is read from settings on each call, so the text follows the value
                // stored when the star was tapped.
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

        public Command OnBackCommand { get; }

        public Command OnCloseCommand { get; }

        public Command OnCategoryNpsCommand { get; }

        public Command OnOptionCommand { get; }

        public Command SendCommand { get; }

        public ObservableCollection<NpsCategoryModel> Categories { get; }

        private async void ExecuteCloseCommand(object obj)
        {
            // Pops to the root first and then saves; the open-survey flag is cleared only after
            // both awaits finish.
            await Shell.Current.Navigation.PopToRootAsync();
            await App.SaveOnClose();
            AppMobileSettings.IsOpenNPS = false;
        }

        private async void ExecuteBackCommand(object obj)
        {
            await Shell.Current.Navigation.PopAsync();
        }

        private void ExecuteOnCategoryNpsCommand(int catId)
        {
            // Sets Selected on every category, so tapping id 3 leaves only category 3 selected and
            // clears any earlier choice.
            Categories.ForEach(c => c.Selected = c.Id == catId);
        }

        private void ExecuteOnOptionCommand(int optionId)
        {
            // Searches only the selected category, so an option id from another category, or a tap
            // before any category is chosen, does nothing.
            var opt = Categories?.FirstOrDefault(c => c.Selected)?.Options?.FirstOrDefault(o => o.Id == optionId);
            if (opt != null)
            {
                // Toggles rather than sets, which allows several options to stay selected at once.
                opt.Selected = !opt.Selected;
            }
        }

        private async void ExecuteSendCommand(object obj)
        {
            if (!Categories.Any(c => c.Selected))
            {
                await Application.Current.MainPage.DisplayAlert("Mensaje", "Falta seleccionar una categoria", "Ok");
                return;
            }

            if (!Categories.FirstOrDefault(c => c.Selected).Options.Any(o => o.Selected))
            {
                await Application.Current.MainPage.DisplayAlert("Mensaje", "Falta seleccionar una una opción", "Ok");
                return;
            }

            var selOption = Categories.FirstOrDefault(c => c.Selected).Options.FirstOrDefault(o => o.Selected);
            // The Other-description rule looks at the first selected option of the category.
            if (selOption != null && selOption.IsOther && string.IsNullOrWhiteSpace(selOption.Otro))
            {
                await Application.Current.MainPage.DisplayAlert("Mensaje", "Falta la descripción de otro", "Ok");
                return;
            }

            // On phones the update needs the score id stored by the star page; tablets send 0
            // instead and skip this check.
            if (Device.Idiom == TargetIdiom.Phone && AppMobileSettings.NpsScoreId == 0)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Falta obtener id en el servicio api/score", "Ok");
                return;
            }

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Application.Current.MainPage.DisplayAlert("Mensaje", "No hay conexión a internet", "Ok");
                return;
            }

            try
            {
                var options = new List<NpsOptionModel>();
                // Collects selected options of the selected category only, the one the checks
                // above cover.
                Categories.Where(c => c.Selected).ForEach(cat => cat.Options.FindAll(opt => opt.Selected)?.ForEach(o => options.Add(o)));

                var response = await SessionManager.Instance.NPS_UpdateScore(
                    Device.Idiom == TargetIdiom.Phone ? AppMobileSettings.NpsScoreId : 0, 
                    Device.Idiom == TargetIdiom.Phone ? 2 : Device.Idiom == TargetIdiom.Tablet ? 1 : 0, 
                    AppMobileSettings.StarOpcion, 
                    null, 
                    options);
                // An unsuccessful response and any exception both fall through to the generic
                // error alert below.
                if (response.IsSuccess)
                {
                    await Shell.Current.Navigation.PushAsync(new NpsFinalPage());
                    return;
                }
            }
            catch (Exception) { }

            await Application.Current.MainPage.DisplayAlert("Error", "Lo sentimos, no se pudo enviar tu respuesta", "Ok");
        }


        private async void LoadDataAsync()
        {
            try
            {
                IsLoading = true;

                // Categories is created in the constructor and never null; because the check is
                // Count == 0, the data loads only once per view model instance, and later
                // appearances keep the earlier selections.
                if (Categories?.Count == 0)
                {
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        await Application.Current.MainPage.DisplayAlert("Mensaje", "No hay conexión a internet", "Ok");
                    }
                    else
                    {
                        var response = await SessionManager.Instance.GetNPS_Categories();
                        if (response.IsSuccess)
                        {
                            // ForEach does not await the async lambdas, so each category is added
                            // when its own options request finishes, which can be after the delay
                            // below has cleared IsLoading and in a different order from the
                            // response.
                            response.SuccessResponse?.ForEach(async c => await LoadCategoryOptionAsync(c));
                        }
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                // Keeps the loading state visible for at least 0.75 seconds, even when no request
                // was made.
                await Task.Delay(TimeSpan.FromSeconds(0.75));
                IsLoading = false;
            }
        }

        private async Task LoadCategoryOptionAsync(NpsCategoryModel c)
        {
            var response = await SessionManager.Instance.GetNPS_OptionsByCategory(c.Id);
            if (response.IsSuccess)
            {
                // Options are replaced only on success; if the options call fails the category is
                // still added, carrying whatever Options it arrived with.
                c.Options = new List<NpsOptionModel>();
                response.SuccessResponse?.ForEach(o => c.Options.Add(o));
            }

            Categories.Add(c);
        }
    }
}
