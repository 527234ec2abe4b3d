/*
 * Drives a game page with a score leaderboard. On construction it shows the locally cached high
 * score and starts an unawaited leaderboard load through SessionManager for game "1". The load
 * marks the current user's entry and sets error text when the request fails, comes back empty, or
 * there is no connection. A reported score that beats the cached one is stored in AppSettings and,
 * for a logged-in non-guest user, posted to the server, after which the leaderboard is fetched
 * again. Guest users are sent to the login flow by clearing the "IsInvite" flag and asking the
 * InitializePage's view model to navigate.
 */
using Xamanimation;
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Services;
using Dortevel.ViewModels.Navigation;
using Dortevel.Views.Navigation;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Dortevel.ViewModels.Base;

namespace Dortevel.ViewModels.Games
{
    public class ConitoGameViewModel : BaseViewModel
    {
        /// <summary>
        /// Game id sent with leaderboard requests.
        /// </summary>
        private string _gameId = "1";
        bool _isLoading;
        private string _source;
        private GameOption _gameOptions;
        private bool _isLocal;
        private Xamarin.Forms.Command _saveScoreCommand;
        private CommandExtended _loadAgainFromServerCommand;

        private ObservableCollection<UserGameData> _items = new ObservableCollection<UserGameData>();
        private CommandExtended _onTapMessageCommand;
        private string _highestScore;
        /// <summary>
        /// Set while a leaderboard request is in flight so that a second LoadDataAsync call returns
        /// at once instead of running a parallel request.
        /// </summary>
        private bool _LoadingData;
        private bool _showErrorTextMessage;
        private string _errorTextMessage = "";
        private string _nombreApellidosCurrent;
        private string _nombreApellidoCurrent;
        private bool _showScores;
        private CommandExtended _gotoLoginCommand;
        /// <summary>
        /// Starts true so the scores area shows as loading until the first LoadDataAsync call
        /// settles.
        /// </summary>
        private bool _isLoadingScores = true;
        private double _heightGame = 200;

        public ConitoGameViewModel()
        {
            PageName = "Juego Congesaltos";
            // The null-conditional leaves UrlSource null when DependencyService resolves no
            // IBaseUrl implementation.
            UrlSource = DependencyService.Get<IBaseUrl>()?.Get("");
            IsLocal = true;
            // Re-raises Items so bindings refresh when entries are added to or removed from this
            // collection, not only when the property is replaced.
            Items.CollectionChanged += Items_CollectionChanged;
            // Guests (IsInvite true) get ShowScores false, which also makes
            // ExecuteOnSaveScoreCommand ignore every score they report.
            ShowScores = !AppSettings.GetBoleanProperty("IsInvite");
            // Seeds the display from the cache so a value shows before the server answers.
            HighestScore = AppSettings.GetProperty("HighestScoreConito");
            NombreApellidosCurrent = AppSettings.GetProperty("UserName") + " " + AppSettings.GetProperty("UserLastName");
            // Not awaited, so the constructor returns while the request runs. Exceptions are
            // absorbed inside LoadDataAsync.
            LoadDataAsync();
        }

        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Items));
        }

        /// <summary>
        /// Re-reads the cached score on each appearance, because saving or loading may have
        /// rewritten the setting while the page was hidden.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            HighestScore = AppSettings.GetProperty("HighestScoreConito");
        }

        public string UrlSource
        {
            get { return _source; }
            set { SetProperty(ref _source, value); }
        }

        /// <summary>
        /// Hides the base class IsLoading with a separate backing field, so bindings to this type
        /// and to the base see different values.
        /// </summary>
        public new bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public bool IsLocal
        {
            get { return _isLocal; }
            set { SetProperty(ref _isLocal, value); }
        }

        public string HighestScore
        {
            get { return _highestScore; }
            set { SetProperty(ref _highestScore, value); }
        }

        public bool ShowErrorTextMessage
        {
            get { return _showErrorTextMessage; }
            set { SetProperty(ref _showErrorTextMessage, value); }
        }

        public string ErrorTextMessage
        {
            get { return _errorTextMessage; }
            set { SetProperty(ref _errorTextMessage, value); }
        }

        public bool IsLoadingScores
        {
            get { return _isLoadingScores; }
            set { SetProperty(ref _isLoadingScores, value); }
        }

        public bool ShowScores
        {
            get { return _showScores; }
            set { SetProperty(ref _showScores, value); }
        }

        public double HeightGame
        {
            get { return _heightGame; }
            set { SetProperty(ref _heightGame, value); }
        }

        /// <summary>
        /// Re-evaluated on every read, so it follows the current stored picture URL.
        /// </summary>
        public bool HasProfileImage => Helper.IsUrlValid(AppSettings.GetProperty("UrlPicture"));

        /// <summary>
        /// Returns the stored picture only for a Facebook login with a valid URL. Every other case
        /// falls back to the "imgPerfilGreen" image name.
        /// </summary>
        public string ProfileImage
        {
            get
            {
                var enableButton = AppSettings.GetBoleanProperty("IsFacebbokLoginIn");
                if (enableButton)
                {
                    return HasProfileImage ? AppSettings.GetProperty("UrlPicture") : "imgPerfilGreen";
                }
                else
                {
                    return "imgPerfilGreen";
                }
            }
        }

        /// <summary>
        /// Yields null when NombreApellidosCurrent is null. Otherwise it returns the first
        /// character in upper case.
        /// </summary>
        public string FirstLetterCurrent => NombreApellidosCurrent?.Substring(0, 1)?.ToUpper();
        /// <summary>
        /// Computed on each read: gameplay instructions for signed-in users, a sign-in prompt for
        /// guests.
        /// </summary>
        public string UpMessage => !AppSettings.GetBoleanProperty("IsInvite") ? "Jugar es fácil, solo TOCA el sandwich para iniciar y TOCA sobre la superficie para brincar" :  @"¡Hola!"+Environment.NewLine+ "Inicia sesión para guardar tus puntos";
        public string IniMessage => "";

        public string NombreApellidosCurrent
        {
            get { return _nombreApellidoCurrent; }
            set { SetProperty(ref _nombreApellidoCurrent, value); }
        }

        public ObservableCollection<UserGameData> Items
        {
            get { return _items; }
            set { SetProperty(ref _items, value); }
        }

        /// <summary>
        /// The parameter comes from the view as a string score, and the command is created lazily
        /// on first access and then reused.
        /// </summary>
        public Command OnSaveScoreCommand => _saveScoreCommand ?? (_saveScoreCommand = new Command<string>(ExecuteOnSaveScoreCommand));
        public CommandExtended LoadAgainFromServerCommand => _loadAgainFromServerCommand ?? (_loadAgainFromServerCommand = new CommandExtended(ExecuteLoadAgainFromServerCommand));
        public CommandExtended OnTapMessage => _onTapMessageCommand ?? (_onTapMessageCommand = new CommandExtended(ExecuteOnTapMessageCommand));
        public CommandExtended GoToLoginCommand => _gotoLoginCommand ?? (_gotoLoginCommand = new CommandExtended(ExecuteGoToLoginCommand));

        /// <summary>
        /// Clears the guest flag, closes the modal, and pops to root, in that order. It then
        /// snapshots App.AppNavigation's stack and hands navigation to the first InitializePage
        /// found. If no InitializePage is on the stack, nothing navigates.
        /// </summary>
        private async Task ExecuteGoToLoginCommand()
        {
            AppSettings.SetBoleanProperty("IsInvite", false);

            await NavigationPageHelper.Instance.PopModalAsync();
            await NavigationPageHelper.Instance.PopToRootAsync();
           var pagesToPop = App.AppNavigation?.NavigationStack?.ToList();
            foreach (var info in pagesToPop)
            {
                if (info is InitializePage page)
                {
                    (page.BindingContext as InitializeViewModel).Navigate(PageNavigation.Login);
                    break;
                }
            }
        }

        /// <summary>
        /// Does the same as ExecuteGoToLoginCommand, but only for guests. For a signed-in user a
        /// tap does nothing.
        /// </summary>
        private async Task ExecuteOnTapMessageCommand()
        {
            if (AppSettings.GetBoleanProperty("IsInvite"))
            {
                AppSettings.SetBoleanProperty("IsInvite", false);

                await NavigationPageHelper.Instance.PopModalAsync();
                await NavigationPageHelper.Instance.PopToRootAsync();
                var pagesToPop = App.AppNavigation?.NavigationStack?.ToList();
                foreach (var info in pagesToPop)
                {
                    if (info is InitializePage page)
                    {
                        (page.BindingContext as InitializeViewModel).Navigate(PageNavigation.Login);
                        break;
                    }
                }
            }
          
        }

        /// <summary>
        /// Async void because Command invokes it directly. The outer catch keeps any exception from
        /// escaping to the caller.
        /// </summary>
        private async void ExecuteOnSaveScoreCommand(string newScore)
        {
            try
            {
                if (ShowScores)
                {
                    // A missing or non-numeric value parses to 0. For example, cached "120" and
                    // new "150" give 150 > 120, so "150" is stored. A non-numeric new score (0)
                    // against an empty cache (0) is never saved.
                    int.TryParse(AppSettings.GetProperty(AppSettings.HighestScoreConito), out int existingScore);
                    int.TryParse(newScore, out int newHigestScore);

                    if (newHigestScore > existingScore)
                    {
                        AppSettings.SetProperty(AppSettings.HighestScoreConito, newScore);
                        HighestScore = newScore;
                        // Only a logged-in, non-guest user reaches the server. Other users keep
                        // just the local cache update above.
                        if (AppSettings.GetBoleanProperty(AppSettings.IsLoginIn) && !AppSettings.GetBoleanProperty(AppSettings.IsInvite))
                        {
                            try
                            {
                                var (success, resp, error) = await SessionManager.Instance.SaveGameScore("1", AppSettings.GetProperty(AppSettings.Email), newScore);
                                if (success)
                                {
                                    // Fetches the leaderboard again so the displayed score and
                                    // ranking reflect the server's state after the save.
                                    var respList = await SessionManager.Instance.GetGameLeaderBoardData(_gameId, AppSettings.GetProperty(AppSettings.Email));

                                    if (respList.Item1)
                                    {
                                        if(respList.Item2?.UsuarioActual!=null)
                                        {
                                            // The server's score replaces the one just cached, so
                                            // the display matches what the server reports for this
                                            // user.
                                            AppSettings.SetProperty(AppSettings.HighestScoreConito, respList.Item2?.UsuarioActual?.PuntosString);
                                            HighestScore = AppSettings.GetProperty(AppSettings.HighestScoreConito);
                                            // Flags the entry whose CodigoUsuario matches the
                                            // current user so the view can highlight that row.
                                            var currentUser = respList.Item2?.Lista?.FirstOrDefault(u => u.CodigoUsuario == respList.Item2.UsuarioActual.CodigoUsuario);
                                            if (currentUser != null)
                                                currentUser.IsCurrentUser = true;
                                        }
                                        
                                        // Sorted here by Puntos, highest first. LoadDataAsync
                                        // keeps the order the server returns.
                                        Items = new ObservableCollection<UserGameData>(respList.Item2?.Lista?.OrderByDescending(u => u.Puntos));
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
              
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sets the user name, the high score, Items, and the error state from one leaderboard
        /// request. Each path ends with IsLoadingScores false.
        /// </summary>
        private async Task LoadDataAsync()
        {
            try
            {
                ShowErrorTextMessage = false;
                if (App.IsInternetAvailable)
                {
                    // Overlapping calls, such as from the refresh command while the constructor's
                    // load runs, return here without touching the UI state.
                    if (_LoadingData)
                        return;

                    _LoadingData = true;
                    IsLoadingScores = true;

                    try
                    {
                        // Item1 is the success flag and Item2 the leaderboard payload.
                        var resp = await SessionManager.Instance.GetGameLeaderBoardData(_gameId, AppSettings.GetProperty(AppSettings.Email));

                        if (resp.Item1)
                        {
                            ShowErrorTextMessage = false;
                            if (resp.Item2?.UsuarioActual!=null)
                            {
                                // The server's name replaces the name built from the stored first
                                // and last name in the constructor.
                                NombreApellidosCurrent = resp.Item2?.UsuarioActual?.Nombre;
                                AppSettings.SetProperty(AppSettings.HighestScoreConito, resp.Item2?.UsuarioActual?.PuntosString);
                                HighestScore = resp.Item2?.UsuarioActual?.PuntosString;
                                // Marks the matching entry before the collection is built, so the
                                // flag is already set when the view binds it.
                                var currentUser = resp.Item2?.Lista?.FirstOrDefault(u => u.CodigoUsuario == resp.Item2.UsuarioActual.CodigoUsuario);
                                if (currentUser != null)
                                    currentUser.IsCurrentUser = true;
                            }
                            Items = new ObservableCollection<UserGameData>(resp.Item2?.Lista);
                            IsLoadingScores = false;
                            // A successful but empty result shows a "no scores" message instead of
                            // an empty list.
                            if (Items.Count == 0)
                            {
                                ShowErrorTextMessage = true;
                                ErrorTextMessage = "No hay puntuaciones que mostar";
                            }
                            else
                                ShowErrorTextMessage = false;
                        }
                        else
                        {
                            // An unsuccessful response shows the error area with empty text and
                            // falls back to the stored user name.
                            NombreApellidosCurrent = AppSettings.GetProperty(AppSettings.UserName);
                            IsLoadingScores = false;
                            ErrorTextMessage = "";
                            ShowErrorTextMessage = true;
                        }
                    }
                    catch (Exception e)
                    {
                        NombreApellidosCurrent = AppSettings.GetProperty(AppSettings.UserName);
                        IsLoadingScores = false;
                        ErrorTextMessage = "Error al obtener los datos del servidor";
                        ShowErrorTextMessage = true;
                    }

                    // Reset after the inner try/catch so both the success and failure paths
                    // release the guard for the next call.
                    IsLoadingScores = false;
                    _LoadingData = false;
                    // The guard is already cleared here, so this one-second wait only delays
                    // completion for awaiting callers such as LoadAgainFromServerCommand.
                    await Task.Delay(TimeSpan.FromSeconds(1));

                }
                else
                {
                    // With no connection no request is made, the guard is left untouched, and the
                    // no-internet label is shown.
                    NombreApellidosCurrent = AppSettings.GetProperty(AppSettings.UserName);
                    ErrorTextMessage = Resources.AppLabels.no_internet_available;
                    ShowErrorTextMessage = true;
                    IsLoadingScores = false;
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Used as the retry action. It returns without reloading if a load is already in progress.
        /// </summary>
        private async Task ExecuteLoadAgainFromServerCommand()
        {
           await LoadDataAsync();
        }
    }
}
