/*
 * Collects a free-text opinion after a 4 or 5 star rating and sends it with the stored star value.
 * Store name, logo and rating are read straight from AppMobileSettings, which the star page fills
 * in. Sending checks for text, the phone score id and connectivity, then updates the score and
 * opens the final page on success. The text box is cleared on each appearance.
 */
using System;
using Dortevel.Helpers;
using Dortevel.ViewModels.Base;
using Dortevel.Views.Nps;
using LanbeLia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dortevel.ViewModels.Nps
{
    public class NpsViewModel : BaseViewModel
    {
        private string _textoExperiencia = "";

        public NpsViewModel()
        {
            OnBackCommand = new Command(ExecuteBackCommand);
            OnCloseCommand = new Command(ExecuteCloseCommand);
            SendCommand = new Command(ExecuteSendCommand);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            TextoExperiencia = "";
        }

        /// <summary>
        /// These getters read settings each time a binding evaluates them; this class raises no
        /// change notifications for them.
        /// </summary>
        public int StarOption
        {
            get { return AppMobileSettings.StarOpcion; }
        }

        public string TiendaNombre
        {
            get { return AppMobileSettings.TiendaNombre; }
        }

        public string TiendaLogo
        {
            // Uses the white logo, unlike the star page, which shows the black one.
            get { return AppMobileSettings.TiendaLogoBlanco; }
        }

        public bool StarNps
        {
            get { return false; }
        }

        public string TextoExperiencia
        {
            get { return _textoExperiencia; }
            set { SetProperty(ref _textoExperiencia, value); }
        }

        public string CalificacionTexto
        {
            get
            {
                switch (AppMobileSettings.StarOpcion)
                {
                    case 1: return "TERRIBLE";
                    case 2: return "MAL";
                    case 3: return "DECEPCIONADO";
                    // Rating 4 reads only "BIEN" here, shorter than the text on the other survey
                    // pages.
                    case 4: return "BIEN";
                    case 5: return "EXCELENTE";
                }
                return "";
            }
        }

        public Command OnBackCommand { get; }

        public Command OnCloseCommand { get; }

        public Command SendCommand { get; }

        private async void ExecuteCloseCommand(object obj)
        {
            // Pops to the root first and then saves; the open-survey flag is cleared only after
            // both awaits.
            await Shell.Current.Navigation.PopToRootAsync();
            await App.SaveOnClose();
            AppMobileSettings.IsOpenNPS = false;
        }

        private async void ExecuteBackCommand(object obj)
        {
            await Shell.Current.Navigation.PopAsync();
        }

        private async void ExecuteSendCommand(object obj)
        {
            if (string.IsNullOrWhiteSpace(TextoExperiencia))
            {
                await Application.Current.MainPage.DisplayAlert("Mensaje", "Escribe tu opinión sobre tu experiencia", "Ok");
                return;
            }

            // Phones need the score id stored by the star page; tablets send 0 and skip this
            // check.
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
                // Same update call as the option page, but this page sends the text and null
                // options, while the option page sends null text and the option list.
                var response = await SessionManager.Instance.NPS_UpdateScore(
                    Device.Idiom == TargetIdiom.Phone ? AppMobileSettings.NpsScoreId : 0, 
                    Device.Idiom == TargetIdiom.Phone ? 2 : Device.Idiom == TargetIdiom.Tablet ? 1 : 0, 
                    AppMobileSettings.StarOpcion, 
                    TextoExperiencia, 
                    null);
                // An unsuccessful response and any exception both end in the error alert below.
                if (response.IsSuccess)
                {
                    await Shell.Current.Navigation.PushAsync(new NpsFinalPage());
                    return;
                }
            }
            catch (Exception) { }

            await Application.Current.MainPage.DisplayAlert("Error", "Lo sentimos, no se pudo enviar tu respuesta", "Ok");
        }
    }
}
