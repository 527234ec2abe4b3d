/*
 * The popup's state comes from three inputs (stars, chosen reason and free text) and is summed up
 * in ShowSend. Every setter that affects ShowSend raises its change, and ShowSend both enables the
 * send button and guards ExecuteRateApp. The questionnaire comes from the AppRateResponse passed
 * to the constructor, with an empty AppRateQuestions as the fallback. Sending and skipping go
 * through SessionManager.Instance. A skip always pops the top popup, but a send pops it only when
 * it succeeds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Services;
using Dortevel.ViewModels.Base;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dortevel
{
    /// <summary>
    /// Backs RateAppPage, the app-rating questionnaire (GetAppRate). The user picks 1 to 5 stars,
    /// which shows that star's text; then a reason from the list, and for a reason like "Otro" a
    /// text of their own. "Enviar" sends it with SendAppRate, "OMITIR" skips the questionnaire
    /// with DismmisAppRate; both close the popup.
    /// </summary>
    public class RateAppViewModel : BaseViewModel
    {
        /// <summary>
        /// Never null, because the constructor falls back to a new questionnaire; the getters read
        /// it without null checks.
        /// </summary>
        readonly AppRateQuestions _questions;

        int _starsRating;
        int _resetRating;
        string _respuesta;
        bool _showOptions;
        bool _showOther;
        string _otherText;
        AppRateQuestionAnwser _selectedItem;
        /// <summary>
        /// True while SendAppRate is awaited. It turns ShowSend false, so a second tap cannot start
        /// a second request.
        /// </summary>
        bool _sending;

        ICommand _onRating;
        ICommand _onSkipRating;
        ICommand _onSkipOther;
        ICommand _onRateAppCommand;

        public RateAppViewModel(AppRateResponse response)
        {
            PageName = "Califica la App";
            // A null anywhere along response.Data.Cuestionario gives a fresh AppRateQuestions
            // instead of an exception.
            _questions = response?.Data?.Cuestionario ?? new AppRateQuestions();
            // Respuestas is the questionnaire's own answer list, the same instance rather than a
            // copy.
            Respuestas = _questions.Anwsers;
        }

        public string TitleQuestion => _questions.Pregunta;

        public List<AppRateQuestionAnwser> Respuestas { get; }

        public string Message => "Cuéntanos más (máximo 150 caracteres)";

        public int StarsRating
        {
            get => _starsRating;
            set
            {
                // SetProperty returns false for an equal value, so ShowSend is notified only on a
                // real change.
                if (SetProperty(ref _starsRating, value))
                {
                    OnPropertyChanged(nameof(ShowSend));
                }
            }
        }

        public int ResetRating
        {
            get => _resetRating;
            set => SetProperty(ref _resetRating, value);
        }

        /// <summary>
        /// Text of the chosen star (estrella1..estrella5).
        /// </summary>
        public string Respuesta
        {
            get => _respuesta;
            set => SetProperty(ref _respuesta, value);
        }

        public bool ShowOptions
        {
            get => _showOptions;
            set => SetProperty(ref _showOptions, value);
        }

        public bool ShowOther
        {
            get => _showOther;
            set
            {
                if (SetProperty(ref _showOther, value))
                {
                    OnPropertyChanged(nameof(ShowSend));
                }
            }
        }

        public string OtherText
        {
            get => _otherText;
            set
            {
                if (SetProperty(ref _otherText, value))
                {
                    OnPropertyChanged(nameof(ShowSend));
                }
            }
        }

        /// <summary>
        /// A reason whose text starts with "Otr" asks for the user's own words.
        /// </summary>
        public AppRateQuestionAnwser SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (SetProperty(ref _selectedItem, value))
                {
                    // Example: " otro motivo" trims to "otro motivo", which starts with "Otr" when
                    // case is ignored, so ShowOther becomes true. A null item or null text makes
                    // the comparison null, and == true turns that into false.
                    ShowOther = value?.Descripcion?.Trim().StartsWith("Otr", StringComparison.OrdinalIgnoreCase) == true;
                    // Raised even when ShowOther does not change, because whether a reason is
                    // chosen is itself part of ShowSend.
                    OnPropertyChanged(nameof(ShowSend));
                }
            }
        }

        /// <summary>
        /// Stars are needed; when there are reasons, one of them too; "Otro" needs its text.
        /// </summary>
        public bool ShowSend =>
            !_sending
            && StarsRating > 0
            && (Respuestas.Count == 0 || SelectedItem != null)
            && (!ShowOther || !string.IsNullOrWhiteSpace(OtherText));

        /// <summary>
        /// The command parameter is the star count; StarText turns anything outside 1 to 5 into an
        /// empty text.
        /// </summary>
        public ICommand OnRating => _onRating ?? (_onRating = new Command<int>(ExecuteOnRating));

        public ICommand OnSkipRating => _onSkipRating ?? (_onSkipRating = new CommandExtended(ExecuteSkipRating));

        public ICommand OnSkipOther => _onSkipOther ?? (_onSkipOther = new Command(ExecuteSkipOther));

        public ICommand OnRateAppCommand => _onRateAppCommand ?? (_onRateAppCommand = new CommandExtended(ExecuteRateApp));

        void ExecuteOnRating(int stars)
        {
            // Changing the stars, for example from 4 to 2, keeps the chosen reason and any text
            // already typed.
            StarsRating = stars;
            Respuesta = StarText(stars);
            // The reasons picker appears only when the questionnaire has at least one answer; with
            // none, stars alone enable sending.
            ShowOptions = Respuestas.Count > 0;
        }

        string StarText(int stars)
        {
            switch (stars)
            {
                case 1: return _questions.Estrella1;
                case 2: return _questions.Estrella2;
                case 3: return _questions.Estrella3;
                case 4: return _questions.Estrella4;
                case 5: return _questions.Estrella5;
                // Covers 0 and out-of-range values such as 6.
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Backs out of the "Otro" choice by clearing the reason and the typed text and hiding the
        /// text box. When the questionnaire has reasons, ShowSend is false again until a new one is
        /// picked.
        /// </summary>
        void ExecuteSkipOther()
        {
            SelectedItem = null;
            OtherText = string.Empty;
            ShowOther = false;
        }

        async Task ExecuteSkipRating()
        {
            // When offline, the dismissal is not reported, but the popup closes anyway.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                await SessionManager.Instance.DismmisAppRate($"{_questions.IdCuestionario}");
            }
            await Close();
        }

        async Task ExecuteRateApp()
        {
            // Checks the same condition as the button, so the command does nothing while a send is
            // running or the input is incomplete.
            if (!ShowSend)
            {
                return;
            }
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "No hay conexión a internet", "Ok");
                return;
            }

            // _sending is a plain field, so each change to it needs a manual ShowSend
            // notification. Setting it before the await keeps the button disabled for as long as
            // the request runs.
            _sending = true;
            OnPropertyChanged(nameof(ShowSend));
            // The last argument is the typed text when the text box is shown, otherwise the
            // reason's own text, otherwise empty. Example: 4 stars with the reason "Rápida" sends
            // "4", that reason's id and "Rápida".
            var result = await SessionManager.Instance.SendAppRate(
                $"{_questions.IdCuestionario}",
                $"{StarsRating}",
                SelectedItem?.Id ?? string.Empty,
                ShowOther ? OtherText : SelectedItem?.Descripcion ?? string.Empty);
            _sending = false;
            OnPropertyChanged(nameof(ShowSend));

            // On failure the popup stays open with every answer kept, so the user can tap Enviar
            // again.
            if (result.Item1)
            {
                // The popup is popped before the thank-you alert is awaited, so the alert shows
                // after the popup is gone.
                await Close();
                await Application.Current.MainPage.DisplayAlert("Dortevel", "¡Gracias por calificar la app!", "Ok");
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Error", "No pudimos enviar tu calificación, intenta de nuevo.", "Ok");
            }
        }

        static async Task Close()
        {
            // Pops only when a popup is open; with an empty stack, Close does nothing.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
        }
    }
}
