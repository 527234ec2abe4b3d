/*
 * Keeps a bindable list of polls for a list screen. The constructor starts a 3-second timer and
 * loads the list: LoadDataAsync fills List with a fixed two-poll collection. Each timer tick
 * fetches polls from SessionManager, merges them into the current items by Id and reorders the
 * result by Orden. Pull-to-refresh goes through RefreshCommand, which sets IsRefreshing so
 * LoadDataAsync leaves IsBusy alone; OnAppearing triggers it once whenever the "ReloadEncuestas"
 * setting is on. Selecting a poll opens a popup chosen by its Activo flag, then clears the
 * selection. IsEmptyList depends on both List and IsRefreshing, so both setters re-raise it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Services;
using Dortevel.ViewModels.Base;
using Dortevel.Views;
using Dortevel.Views.Poll;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Dortevel.ViewModels.Poll
{
    public class PollsListViewModel : BaseViewModel
    {
        #region Constructors

        public PollsListViewModel()
        {
            _reloadData = false;

            // Elapsed repeats every 3000 ms and, with no SynchronizingObject set, runs on a
            // thread-pool thread. The first tick comes 3 s after construction.
            _timer = new Timer(3000);
            _timer.Elapsed += Timer_Elapsed;
            _timer.Start();

            // Not awaited. Because LoadDataAsync contains no await, it runs to completion here, so
            // List is filled before the constructor returns and before any tick.
            LoadDataAsync();
        }

        #endregion

        #region Private Members

        ObservableCollection<Model.Poll> _list = new ObservableCollection<Model.Poll>();
        private string _searchText = "";
        private Model.Poll _selectedItem;

        private bool _listLoaded;
        private bool _searching;
        private bool _isRefreshing;

        private bool _reloadData;
        private CommandExtended _refreshCommand;

        Timer _timer;
        /// <summary>
        /// Set while a tick's fetch is in progress, so ticks that arrive during a slow fetch return
        /// at once instead of starting a second fetch.
        /// </summary>
        bool _elapsedTimer = false;

        private async void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (_elapsedTimer)
                return;

            _elapsedTimer = true;

            try
            {
                var response = await SessionManager.Instance.GetPolls();
                // Item1 is tested as the success flag and Item2 holds the payload. A failed or
                // empty response leaves the items untouched, but the change events below are still
                // raised.
                if (response.Item1)
                {
                    if (response.Item2?.Encuestas?.Count > 0)
                    {
                        // lstPolls is a new list holding the same Poll objects as List. Writing
                        // fields through it updates items already on screen, while new polls are
                        // added only to the copy.
                        var lstPolls = List?.ToList();

                        foreach (var enc in response.Item2?.Encuestas)
                        {
                            // Matches by Id: FirstOrDefault finds the first item with that Id, or
                            // null, and IndexOf then gives its position, or -1 when there is no
                            // match. When several items share an Id, only the first is updated.
                            // For example, a fetched poll with Id 7 that is absent from the list
                            // gives -1 and is appended.
                            var index = List?.IndexOf(List?.FirstOrDefault(en => en.Id == enc.Id));

                            if (index >= 0)
                            {
                                lstPolls[index.Value].Imagen = enc.Imagen;
                                lstPolls[index.Value].Nombre = enc.Nombre;
                                lstPolls[index.Value].Orden = enc.Orden;
                                lstPolls[index.Value].PreguntasList = enc.PreguntasList;
                                lstPolls[index.Value].TotalPreguntas = enc.TotalPreguntas;
                                lstPolls[index.Value].Activo = enc.Activo;
                            }
                            else
                                lstPolls?.Add(enc);
                        }

                        // Rebuilding from the copy sorted by Orden puts appended polls in place:
                        // items with Orden 1 and 2 plus a fetched poll with Orden 0 come out as 0,
                        // 1, 2. The new collection goes through the List setter, which raises List
                        // and IsEmptyList.
                        List = new ObservableCollection<Model.Poll>(lstPolls?.OrderBy(en => en.Orden));
                    }
                }


                OnPropertyChanged(nameof(List));
                OnPropertyChanged(nameof(IsEmptyList));

            }
            catch (Exception)
            {
            }
            finally
            {
                // Cleared on every path, so a failed fetch does not block later ticks.
                _elapsedTimer = false;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // The setting is cleared before the refresh runs, so each time it is turned on it
            // causes exactly one reload.
            if (AppSettings.GetBoleanProperty("ReloadEncuestas"))
            {
                AppSettings.SetBoleanProperty("ReloadEncuestas", false);

                RefreshCommand.Execute(null);
            }
        }

        private CommandExtended _onCloseCommand;
        public CommandExtended OnCloseCommand
        {
            get => _onCloseCommand ?? (_onCloseCommand = new CommandExtended(ExecuteOnCloseCommand));
        }

        private async Task ExecuteOnCloseCommand()
        {
        }


        #endregion

        #region Binding Properties
        public Model.Poll SelectedItem
        {
            get => _selectedItem;
            set
            {
                // SetProperty returns true only on an actual change. OnSelectItem is started
                // without being awaited.
                if (SetProperty(ref _selectedItem, value))
                {
                    OnSelectItem();
                }
            }
        }

        async Task OnSelectItem()
        {
            if (SelectedItem != null)
            {
                // Opens the popup on the main thread: Activo 0 shows the not-active page, and any
                // other value shows the confirmation page for that poll. Resetting SelectedItem to
                // null lets the same poll be tapped again; that null pass re-enters OnSelectItem
                // and stops at the null check.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (SelectedItem.Activo == 0)
                    {
                        await App.AppNavigation.PushPopupAsync(new PollNoActivePage());
                    }
                    else
                    {
                        await App.AppNavigation.PushPopupAsync(new PollConfirmationPage(SelectedItem));
                    }

                    SelectedItem = null;
                });
            }
        }

        int _chatCounterBadge;
        public int ChatCounterBadge
        {
            get => _chatCounterBadge;
            set => SetProperty(ref _chatCounterBadge, value);
        }

        public bool ListLoaded
        {
            get => _listLoaded;
            set => SetProperty(ref _listLoaded, value);
        }

        public ObservableCollection<Model.Poll> List
        {
            get => _list;
            set
            {
                if (SetProperty(ref _list, value))
                {
                    OnPropertyChanged(nameof(IsEmptyList));
                }
            }
        }

        /// <summary>
        /// True only when there are no items and no refresh is running, so the empty message stays
        /// hidden during pull-to-refresh. For example, an empty list with IsRefreshing true gives
        /// false.
        /// </summary>
        public bool IsEmptyList => (List == null || List?.Count == 0) && !IsRefreshing;

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (SetProperty(ref _isRefreshing, value))
                {
                    OnPropertyChanged(nameof(IsEmptyList));
                }
            }
        }

        public string EmptyListMessage => "No hay elementos por mostrar";
        #endregion

        #region Commands

        public CommandExtended RefreshCommand
        {
            get => _refreshCommand ?? (_refreshCommand = new CommandExtended(ExecuteRefreshCommand));
        }

        private async Task ExecuteRefreshCommand()
        {
            // IsRefreshing is set first so LoadDataAsync does not also turn on IsBusy. IsBusy is
            // cleared in case it was already on, and IsRefreshing is cleared last, which re-raises
            // IsEmptyList.
            IsRefreshing = true;
            await LoadDataAsync();

            if (IsBusy)
                IsBusy = false;

            IsRefreshing = false;

        }
        #endregion


        async Task LoadDataAsync()
        {
            // Only a non-refresh load shows the busy state; a refresh relies on IsRefreshing
            // instead.
            if (!IsRefreshing)
                IsBusy = true;

            // ListLoaded stays false for the whole load and is set to true at the end.
            ListLoaded = false;

            // The old collection is emptied before it is replaced, so any view still bound to it
            // sees it empty.
            List?.Clear();

            // A fixed collection of two polls, Orden 1 and 2, holding two and three questions with
            // their answers. Both polls carry Id 1, so a tick's merge updates only the first of
            // them for a fetched Id 1.
            List = new ObservableCollection<Model.Poll>()
                    {
                        new Dortevel.Model.Poll(){
                            Id = 1,
                            Nombre = "Nombre encuesta 1",
                            Imagen = "",
                            Activo = 1,
                            Orden = 1,
                            PreguntasList = new List<Question>(){
                                new Question(){
                                    Id = 1,
                                    Pregunta = "¿Pregunta 1?",
                                    Titulo = "Titulo pregunta",
                                    Contestada = 0,
                                    IdReto = 1,
                                    Orden = 1,
                                    RespuestasList = new List<Answer>(){
                                        new Answer(){
                                            Id = 1,
                                            IdPregunta = 1,
                                            Puntos = 1,
                                            Respuesta = "Respuesta 1",
                                        },
                                        new Answer(){
                                            Id = 2,
                                            IdPregunta = 1,
                                            Puntos = 1,
                                            Respuesta = "Respuesta 2",
                                        },
                                        new Answer(){
                                            Id = 3,
                                            IdPregunta = 1,
                                            Puntos = 1,
                                            Respuesta = "Respuesta 3",
                                        }
                                    }
                                },
                                new Question(){
                                    Id = 1,
                                    Pregunta = "¿Pregunta 2?",
                                    Titulo = "Titulo pregunta",
                                    Contestada = 0,
                                    IdReto = 1,
                                    Orden = 2,
                                    RespuestasList = new List<Answer>(){
                                        new Answer(){
                                            Id = 1,
                                            IdPregunta = 1,
                                            Puntos = 1,
                                            Respuesta = "Respuesta 1",
                                        },
                                        new Answer(){
                                            Id = 2,
                                            IdPregunta = 1,
                                            Puntos = 1,
                                            Respuesta = "Respuesta 2",
                                        }
                                    }
                                }
                            }
                        },
                        new Dortevel.Model.Poll(){
                            Id = 1,
                            Nombre = "Nombre encuesta 2",
                            Imagen = "",
                            Activo = 1,
                            Orden = 2,
                            PreguntasList = new List<Question>(){
                                new Question(){
                                    Id = 1,
                                    Pregunta = "¿Pregunta 1?",
                                    Titulo = "Titulo pregunta",
                                    Contestada = 0,
                                    IdReto = 1,
                                    Orden = 1,
                                    RespuestasList = new List<Answer>(){
                                        new Answer(){
                                            Id = 1,
                                            IdPregunta = 1,
                                            Puntos = 1,
                                            Respuesta = "Respuesta 1",
                                        },
                                        new Answer(){
                                            Id = 2,
                                            IdPregunta = 1,
                                            Puntos = 1,
                                            Respuesta = "Respuesta 2",
                                        },
                                        new Answer(){
                                            Id = 3,
                                            IdPregunta = 1,
                                            Puntos = 1,
                                            Respuesta = "Respuesta 3",
                                        }
                                    }
                                },
                                new Question(){
                                    Id = 1,
                                    Pregunta = "¿Pregunta 2?",
                                    Titulo = "Titulo pregunta",
                                    Contestada = 0,
                                    IdReto = 1,
                                    Orden = 2,
                                    RespuestasList = new List<Answer>(){
                                        new Answer(){
                                            Id = 1,
                                            IdPregunta = 1,
                                            Puntos = 1,
                                            Respuesta = "Respuesta 1",
                                        },
                                        new Answer(){
                                            Id = 2,
                                            IdPregunta = 1,
                                            Puntos = 1,
                                            Respuesta = "Respuesta 2",
                                        }
                                    }
                                },
                                new Question(){
                                    Id = 1,
                                    Pregunta = "¿Pregunta 3?",
                                    Titulo = "Titulo pregunta",
                                    Contestada = 0,
                                    IdReto = 1,
                                    Orden = 3,
                                    RespuestasList = new List<Answer>(){
                                        new Answer(){
                                            Id = 1,
                                            IdPregunta = 1,
                                            Puntos = 1,
                                            Respuesta = "Respuesta 1",
                                        },
                                        new Answer(){
                                            Id = 2,
                                            IdPregunta = 1,
                                            Puntos = 1,
                                            Respuesta = "Respuesta 2",
                                        },
                                        new Answer(){
                                            Id = 3,
                                            IdPregunta = 1,
                                            Puntos = 1,
                                            Respuesta = "Respuesta 3",
                                        }
                                    }
                                }
                            }
                        }
                    };
            OnPropertyChanged(nameof(List));
            OnPropertyChanged(nameof(IsEmptyList));

            // Mirrors the start of the method: IsBusy is cleared here only on the path that set
            // it.
            if (!IsRefreshing)
                IsBusy = false;

            ListLoaded = true;
        }
    }
}
