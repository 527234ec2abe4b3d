/*
 * Drives a step-through poll screen: a view model holds one poll, tracks the current question and
 * the chosen answer, and tells the view when to enable its button, scroll onward or close. Setting
 * `Pregunta` marks that question selected and resets the answer state. Picking an answer toggles
 * its `IsSelected` flag, which `IsNext` reads. The next command sends the selected answer's id
 * through `SessionManager` when one is selected, then hands the following question to the
 * `ScrollNext` callback or pops the page on the last one. The constructor loads the question list
 * before the first `OnAppearing`, which then picks the first question.
 */
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dortevel.ViewModels.Poll
{
    public class PollDetailsViewModel : Base.BaseViewModel
    {
        private Model.Poll _reto;
        private Model.Question _pregunta;
        private Model.Answer _selectedRespuesta;
        private List<Answer> _respuestas;
        private CommandExtended _onNextCommand;
        /// <summary>
        /// Callback the view assigns to scroll its list to the given question; `ExecuteNextCommand`
        /// invokes it without a null check, so it must be set before that command runs on any
        /// question but the last.
        /// </summary>
        public Action<Model.Question> ScrollNext;
        private CommandExtended _onCloseCommand;
        private bool _isLoadingAnswer;
        private double _heightTitle;
        private bool _isAnwered;
        /// <summary>
        /// `_firstLoad` stays true until `LoadPreguntasAsync` finishes, and `_firstQuestion` makes
        /// `OnAppearing` select the first question only once.
        /// </summary>
        private bool _firstLoad = true;
        private bool _firstQuestion = true;

        /// <summary>
        /// A null poll is replaced by an empty one, but `LoadPreguntasAsync` then overwrites
        /// `RetoEncuesta` with its own built poll either way.
        /// </summary>
        public PollDetailsViewModel(Model.Poll poll = null)
        {
            RetoEncuesta = poll;

            if (RetoEncuesta == null)
            {
                RetoEncuesta = new Model.Poll();
            }

            _firstLoad = true;

            // Not awaited; since `LoadPreguntasAsync` contains no await, it runs to completion
            // here, so `_firstLoad` is already false when the constructor returns.
            LoadPreguntasAsync();
        }

        #region Override
        public override void OnAppearing()
        {
            base.OnAppearing();

            // Selects the first question on the first appearance after loading; later appearances
            // keep whatever question is current.
            if (_firstQuestion && !_firstLoad)
            {
                _firstQuestion = false;
                Pregunta = RetoEncuesta?.PreguntasList?.FirstOrDefault();
            }

            OnPropertyChanged(nameof(IsNext));
        }
        #endregion Override

        #region Properties
        public Model.Poll RetoEncuesta
        {
            get => _reto;
            set
            {
                // `IsLast` compares against this poll's last question, so it is re-raised when the
                // poll object changes.
                if (SetProperty(ref _reto, value))
                {
                    OnPropertyChanged(nameof(IsLast));
                }
            }
        }

        public Model.Question Pregunta
        {
            get => _pregunta;
            set
            {
                if (SetProperty(ref _pregunta, value))
                {
                    OnPreguntaChanged();
                }
            }
        }

        public List<Model.Answer> Respuestas
        {
            get => _respuestas;
            set => SetProperty(ref _respuestas, value);
        }

        public double HeightPopup
        {
            // Screen height converted to device-independent units, minus 300 and the title height;
            // e.g. 2400 px at density 3 with a 50-unit title gives 800 - 300 - 50 = 450.
            get => Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Height / Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Density - 300 - HeightTitle;
        }

        public double HeightTitle
        {
            get => _heightTitle;
            set
            {
                if (SetProperty(ref _heightTitle, value))
                {
                    OnPropertyChanged(nameof(HeightPopup));
                }
            }
        }

        public bool IsLoadingAnswer
        {
            get => _isLoadingAnswer;
            set => SetProperty(ref _isLoadingAnswer, value);
        }

        public CommandExtended OnCloseCommand => _onCloseCommand ?? (_onCloseCommand = new CommandExtended(ExecuteOnCloseCommand));
        #endregion Properties

        #region Commands
        private async Task ExecuteOnCloseCommand()
        {
            App.ClosePoll();
        }
        #endregion Commands

        #region Methods

        /// <summary>
        /// Runs from the `Pregunta` setter without being awaited, so the setter returns before any
        /// alert is dismissed.
        /// </summary>
        private async Task OnPreguntaChanged()
        {
            // Only the current question keeps `IsSelected` true, which the view can use to
            // highlight it.
            RetoEncuesta?.PreguntasList?.ForEach(p =>
            {
                p.IsSelected = false;
            });

            if (Pregunta != null)
            {
                Pregunta.IsSelected = true;
            }

            SelectedRespuesta = Pregunta?.Respuesta;

            try
            {
                // A question with no answers shows an alert instead of offering a choice.
                if (Pregunta == null || Pregunta.RespuestasList == null || Pregunta.RespuestasList.Count <= 0)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Dortevel", "No hay respuestas para esta pregunta", "Ok");

                    SelectedRespuesta = new Model.Answer();
                    SelectedRespuesta.IsSelected = true;
                }
            }
            catch (Exception ex)
            {
            }

            // These states all depend on the new question, so the bindings are refreshed once the
            // selection work is done.
            OnPropertyChanged(nameof(IsLast));
            OnPropertyChanged(nameof(IsNext));
            OnPropertyChanged(nameof(IsAnswered));
            OnPropertyChanged(nameof(IsButtonEnabled));
        }


        /// <summary>
        /// Setting an answer clears `IsSelected` on the question's other answers and flips this
        /// one's flag; the result lives in the answers' flags rather than in this property.
        /// </summary>
        public Model.Answer SelectedRespuesta
        {
            get => _selectedRespuesta;
            set
            {
                if (SetProperty(ref _selectedRespuesta, value))
                {
                    if (SelectedRespuesta != null)
                    {
                        Pregunta?.RespuestasList?.ForEach(r => { if (r != SelectedRespuesta) r.IsSelected = false; });
                        SelectedRespuesta.IsSelected = !SelectedRespuesta.IsSelected;
                    }

                    OnPropertyChanged(nameof(IsNext));
                    OnPropertyChanged(nameof(IsButtonEnabled));
                    // `OnRespuestaChanged` sets this property back to null, so the same answer can
                    // be assigned again; e.g. tapping answer 2 sets it selected, and tapping it
                    // again flips it back to unselected.
                    OnRespuestaChanged();
                }
            }
        }

        /// <summary>
        /// Assigning null re-enters the setter once; that pass skips the toggling and calls back
        /// here, where `SetProperty` sees no change and the recursion stops.
        /// </summary>
        private async Task OnRespuestaChanged()
        {
            SelectedRespuesta = null;
            OnPropertyChanged(nameof(Pregunta));
            OnPropertyChanged(nameof(IsLast));
            OnPropertyChanged(nameof(IsNext));
            OnPropertyChanged(nameof(IsAnswered));
            OnPropertyChanged(nameof(IsButtonEnabled));
        }

        /// <summary>
        /// True when any answer of the current question is flagged selected, which is what
        /// `ExecuteNextCommand` checks before sending.
        /// </summary>
        public bool IsNext => Pregunta?.RespuestasList?.Any(r => r.IsSelected) == true;

        /// <summary>
        /// The `Pregunta != null` test keeps an empty poll, whose `LastOrDefault` is null, from
        /// counting as the last question.
        /// </summary>
        public bool IsLast => RetoEncuesta?.PreguntasList?.LastOrDefault() == Pregunta && Pregunta != null;

        public bool IsButtonEnabled => IsNext || IsLast || IsAnswered;

        public bool IsAnswered
        {
            get => _isAnwered;
            set
            {
                if (SetProperty(ref _isAnwered, value))
                {
                    OnPropertyChanged(nameof(IsButtonEnabled));
                }
            }
        }

        public CommandExtended OnNextCommand => _onNextCommand ?? (_onNextCommand = new CommandExtended(ExecuteNextCommand));

        /// <summary>
        /// With an answer selected, it sends it and advances only if the server reports success;
        /// with none selected, it just advances or closes.
        /// </summary>
        private async Task ExecuteNextCommand()
        {
            try
            {
                if (IsNext)
                {
                    IsLoadingAnswer = true;

                    // Sends the stored email and the id of the first answer flagged selected, as a
                    // string.
                    var answerResponse = await SessionManager.Instance.SendAnswerAsync(AppSettings.GetProperty("Email"), Pregunta.RespuestasList.FirstOrDefault(r => r.IsSelected)?.Id.ToString());

                    // `Item1` is the success flag of the returned tuple; on success the reload
                    // flag is stored and the poll and question are marked as done.
                    if (answerResponse.Item1)
                    {
                        AppSettings.SetBoleanProperty("ReloadEncuestas", true);

                        RetoEncuesta.Activo = 0;

                        Pregunta.Contestada = 1;
                        Pregunta.Respuesta = SelectedRespuesta;

                        if (!IsLast)
                        {
                            // Takes the question after the current one by list position; e.g.
                            // index 0 gives the question at index 1, and `IsLast` has ruled out
                            // running past the end.
                            var pregunta = RetoEncuesta?.PreguntasList?.ElementAt(RetoEncuesta.PreguntasList.IndexOf(Pregunta) + 1);
                            ScrollNext(pregunta);
                        }
                        else
                        {
                           await NavigationPageHelper.Instance.PopAsync();
                        }
                    }
                    else
                    {
                        // On failure the loading flag is cleared before the alert so the user can
                        // retry.
                        IsLoadingAnswer = false;

                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Xamarin.Essentials.AppInfo.Name, "No se guardo la respuesta, intentelo de nuevo", "Ok");
                    }
                }
                else
                {
                    if (!IsLast)
                    {
                        var pregunta = RetoEncuesta?.PreguntasList?.ElementAt(RetoEncuesta.PreguntasList.IndexOf(Pregunta) + 1);
                        ScrollNext(pregunta);
                    }
                    else
                    {
                        await NavigationPageHelper.Instance.PopAsync();
                    }
                }
            }
            catch (Exception ex)
            {
            }

            // Clears the loading indicator after success or after an exception.
            if (IsLoadingAnswer)
            {
                IsLoadingAnswer = false;
            }

            // If the poll is flagged answered, the page is closed after the step above.
            if (IsAnswered)
            {
                await NavigationPageHelper.Instance.PopAsync();
            }
        }

        /// <summary>
        /// Builds a fixed poll of two questions, with three and two answers, and resets
        /// `IsAnswered` first.
        /// </summary>
        private async Task LoadPreguntasAsync()
        {
            IsAnswered = false;

            try
            {
                RetoEncuesta = new Model.Poll
                {
                    Id = 1,
                    Nombre = "Nombre encuesta 1",
                    Imagen = "",
                    Activo = 1,
                    Orden = 1,
                    PreguntasList = new List<Question>()
                    {
                        new Question()
                        {
                            Id = 1,
                            Pregunta = "¿Pregunta 1?",
                            Titulo= "Titulo pregunta",
                            Contestada = 0,
                            IdReto = 1,
                            Orden = 1,
                            RespuestasList = new List<Model.Answer>()
                            {
                                new Answer()
                                {
                                    Id = 1,
                                    IdPregunta = 1,
                                    Puntos = 1,
                                    Respuesta = "Opción 1",
                                },
                                  new Answer()
                                {
                                    Id = 2,
                                    IdPregunta = 1,
                                    Puntos = 1,
                                    Respuesta = "Opción 2",
                                },
                                    new Answer()
                                {
                                    Id = 3,
                                    IdPregunta = 1,
                                    Puntos = 1,
                                    Respuesta = "Opción 3",
                                }
                            }
                        },
                                  new Question()
                        {
                            Id = 1,
                            Pregunta = "¿Pregunta 2?",
                            Titulo= "Titulo pregunta",
                            Contestada = 0,
                            IdReto = 1,
                            Orden = 2,
                            RespuestasList = new List<Model.Answer>()
                            {
                                new Answer()
                                {
                                    Id = 1,
                                    IdPregunta = 1,
                                    Puntos = 1,
                                    Respuesta = "Opción 1",
                                },
                                  new Answer()
                                {
                                    Id = 2,
                                    IdPregunta = 1,
                                    Puntos = 1,
                                    Respuesta = "Opción 2",
                                }
                            }
                        },
                    }
                };
            }
            catch (Exception ex)
            {
            }

            // Lets the first `OnAppearing` select the first question, and clears any busy state.
            _firstLoad = false;

            if (IsBusy)
            {
                IsBusy = false;
            }
        }
        #endregion Methods

    }
}
