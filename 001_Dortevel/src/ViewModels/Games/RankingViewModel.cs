/*
 * Drives a game leaderboard screen. The constructor reads cached user data from AppSettings and
 * starts loading the board for the given game id through SessionManager, which fills Items,
 * HighestScore, the user's name and the error text. Reloads come from RefreshCommand or
 * LoadAgainFromServerCommand, and both end in LoadDataAsync, which the _LoadingData flag limits to
 * one run at a time. OnSaveScoreCommand takes a new score and stores it locally if it beats the
 * saved best. For a logged-in user without IsInvite, it then uploads the score and reloads the
 * board. The setting HighestScoreFlappyBird is the stored best score that all of these read and
 * write.
 */
namespace Dortevel.ViewModels.Games
{
    using Dortevel.Helpers;
    using Dortevel.Model;
    using Dortevel.Services;
    using Dortevel.ViewModels.Base;
    using Dortevel.ViewModels.Navigation;
    using Dortevel.Views.Navigation;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public class RankingViewModel : BaseViewModel
    {
        private bool _isLoading;
        private string _source;
        private GameOption _gameOptions;
        private bool _isLocal = false;
        private Command _saveScoreCommand;
        private CommandExtended _loadAgainFromServerCommand;
        private CommandExtended _onTapMessageCommand;
        private string _highestScore;
        private bool _isLoadingScores = true;
        /// <summary>
        /// True while LoadDataAsync is fetching; any other call made during that time returns
        /// without doing anything.
        /// </summary>
        private bool _LoadingData = false;
        private string _errorTextMessage = "";
        private bool _showErrorTextMessage;
        private string _nombreApellidosCurrent;
        /// <summary>
        /// Starts empty so Items is never null before the first load. The constructor attaches its
        /// CollectionChanged handler to this initial instance.
        /// </summary>
        private ObservableCollection<UserGameData> _items = new ObservableCollection<UserGameData>();
        private bool _showScores = true;
        private double _heightGame = 200;
        /// <summary>
        /// Default value; the constructor replaces it with its argument.
        /// </summary>
        private string _gameId = "2";
        private string _profileImage = "imgPerfil";
        private bool _isRefreshing = false;
        private Command _refreshCommand;
        private string _nombreApellidoCurrent;

        public RankingViewModel(string gameid)
        {
            PageName = "Listado de Puntajes Abejazos";
            _gameId = gameid;
            IsLocal = true;
            Items.CollectionChanged += Items_CollectionChanged;
            // When IsInvite is set, ShowScores is false, and OnSaveScoreCommand then does nothing
            // at all.
            ShowScores = !AppSettings.GetBoleanProperty("IsInvite");
            HighestScore = AppSettings.GetProperty("HighestScoreFlappyBird");
            // Fallback display name built from the cached first and last name; a successful load
            // replaces it with the server's Nombre.
            NombreApellidosCurrent = AppSettings.GetProperty("UserName") + " " + AppSettings.GetProperty("UserLastName");
            // Not awaited, so the constructor returns while the load runs. withBusy true also
            // shows the base class loading page for that load.
            LoadDataAsync(true);
        }

        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Re-raises Items so bindings on the collection property re-read it when items are
            // added or removed in place.
            OnPropertyChanged("Items");
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Re-read on every appearance, so the shown best matches the stored value even if it
            // changed after construction.
            HighestScore = AppSettings.GetProperty("HighestScoreFlappyBird");
        }

        public string UrlSource
        {
            get
            {
                return _source;
            }

            set
            {
                SetProperty(ref _source, value);
            }
        }

        /// <summary>
        /// Redeclares IsLoading with its own backing field, so bindings to this view model read
        /// _isLoading here rather than the base class field.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }

            set
            {
                SetProperty(ref _isLoading, value);
            }
        }

        public bool IsLocal
        {
            get
            {
                return _isLocal;
            }

            set
            {
                SetProperty(ref _isLocal, value);
            }
        }

        public string HighestScore
        {
            get
            {
                return _highestScore;
            }

            set
            {
                SetProperty(ref _highestScore, value);
            }
        }

        public bool ShowErrorTextMessage
        {
            get
            {
                return _showErrorTextMessage;
            }

            set
            {
                SetProperty(ref _showErrorTextMessage, value);
            }
        }

        public string ErrorTextMessage
        {
            get
            {
                return _errorTextMessage;
            }

            set
            {
                SetProperty(ref _errorTextMessage, value);
            }
        }

        public bool IsLoadingScores
        {
            get
            {
                return _isLoadingScores;
            }

            set
            {
                SetProperty(ref _isLoadingScores, value);
            }
        }

        public bool ShowScores
        {
            get
            {
                return _showScores;
            }

            set
            {
                SetProperty(ref _showScores, value);
            }
        }

        public double HeightGame
        {
            get
            {
                return _heightGame;
            }

            set
            {
                SetProperty(ref _heightGame, value);
            }
        }

        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }

            set
            {
                SetProperty(ref _isRefreshing, value);
            }
        }

        /// <summary>
        /// Recomputed on each read from the stored UrlPicture; no change notification is raised for
        /// it.
        /// </summary>
        public bool HasProfileImage
        {
            get
            {
                return Helper.IsUrlValid(AppSettings.GetProperty("UrlPicture"));
            }
        }

        /// <summary>
        /// The stored picture URL is used only when IsFacebbokLoginIn is set and the URL passes
        /// Helper.IsUrlValid. Every other case falls back to the image name imgPerfilGreen.
        /// </summary>
        public string ProfileImage
        {
            get
            {
                if (AppSettings.GetBoleanProperty("IsFacebbokLoginIn"))
                {
                    if (!HasProfileImage)
                    {
                        return "imgPerfilGreen";
                    }
                    else
                    {
                        return AppSettings.GetProperty("UrlPicture");
                    }
                }
                else
                {
                    return "imgPerfilGreen";
                }
            }
        }

        /// <summary>
        /// Uppercased first character of the current name; a null name gives null. No notification
        /// is raised when the name changes.
        /// </summary>
        public string FirstLetterCurrent
        {
            get
            {
                return NombreApellidosCurrent?
                            .Substring(0, 1)?
                            .ToUpper();
            }
        }

        /// <summary>
        /// Chosen by IsInvite on each read: instructions for the game when it is not set, and a
        /// prompt to sign in when it is.
        /// </summary>
        public string UpMessage
        {
            get
            {
                if (!AppSettings.GetBoleanProperty("IsInvite"))
                {
                    return "Toca el conito para iniciar y toca sobre la superficie del juego para brincar";
                }
                else
                {
                    return "Para guardar tus puntos debes" + System.Environment.NewLine + " INICIAR SESIÓN >>";
                }
            }
        }

        /// <summary>
        /// Uses _nombreApellidoCurrent as its backing field.
        /// </summary>
        public string NombreApellidosCurrent
        {
            get
            {
                return _nombreApellidoCurrent;
            }
            set => SetProperty(ref _nombreApellidoCurrent, value);
        }

        public ObservableCollection<UserGameData> Items
        {
            get
            {
                return _items;
            }

            set
            {
                SetProperty(ref _items, value);
            }
        }

        public Command OnSaveScoreCommand
        {
            get
            {
                // Built as Command<string>, so the command parameter reaches
                // ExecuteOnSaveScoreCommand as a string.
                return _saveScoreCommand ?? (_saveScoreCommand = new Command<string>(ExecuteOnSaveScoreCommand));
            }
        }

        public CommandExtended LoadAgainFromServerCommand
        {
            get
            {
                return _loadAgainFromServerCommand ?? (_loadAgainFromServerCommand = new CommandExtended(ExecuteLoadAgainFromServerCommand));
            }
        }

        public Command RefreshCommand
            => _refreshCommand ?? (_refreshCommand = new Command<object>(ExecuteRefreshCommand));

        /// <summary>
        /// Brackets a load without the busy page using IsRefreshing. If a load is already running,
        /// LoadDataAsync returns at once and IsRefreshing drops straight back to false.
        /// </summary>
        private async void ExecuteRefreshCommand(object obj)
        {
            IsRefreshing = true;
            await LoadDataAsync(false);
            IsRefreshing = false;
        }

        public CommandExtended OnTapMessage =>
                                                        _onTapMessageCommand ?? (_onTapMessageCommand = new CommandExtended(ExecuteOnTapMessageCommand));

        /// <summary>
        /// Acts only while IsInvite is set. It clears the flag, closes the modal and pops to root,
        /// then looks for an InitializePage in App.AppNavigation and asks its view model to go to
        /// Login. It stops at the first match.
        /// </summary>
        private async Task ExecuteOnTapMessageCommand()
        {
            if (AppSettings.GetBoleanProperty("IsInvite"))
            {
                AppSettings.SetBoleanProperty("IsInvite", false);
                await NavigationPageHelper.Instance.PopModalAsync();
                await NavigationPageHelper.Instance.PopToRootAsync();

                foreach (var page in App.AppNavigation?.NavigationStack?.ToList())
                {
                    if (page is InitializePage)
                    {
                        (page.BindingContext as InitializeViewModel).Navigate(PageNavigation.Login);
                        return;
                    }
                }
            }
        }

        async void ExecuteOnSaveScoreCommand(string newScore)
        {
            try
            {

                if (ShowScores)
                {
                    // TryParse leaves 0 on failure. Stored "12" and new "15" give 15 > 12, so 15
                    // is saved; new "9" or "abc" (0) changes nothing.
                    int.TryParse(AppSettings.GetProperty("HighestScoreFlappyBird"), out int hight);
                    int.TryParse(newScore, out int current);


                    if (current > hight)
                    {
                        // The new score is stored locally before any network call, so it is kept
                        // even when the user is not logged in or the upload fails.
                        AppSettings.SetProperty("HighestScoreFlappyBird", newScore);
                        HighestScore = newScore;
                        if (AppSettings.GetBoleanProperty("IsLoginIn") &&
                                !AppSettings.GetBoleanProperty("IsInvite"))
                        {
                            try
                            {
                                // The board is reloaded only when the save result's Item1 is true.
                                var resp = await SessionManager.Instance.SaveGameScore(_gameId, AppSettings.GetProperty("Email"), current.ToString());
                                if (resp.Item1)
                                {
                                    // After the upload, the server's score for the user overrides
                                    // the local best just written.
                                    var respList = await SessionManager.Instance.GetGameLeaderBoardData(_gameId, AppSettings.GetProperty("Email"));
                                    if (respList.Item1)
                                    {
                                        if (respList.Item2?.UsuarioActual != null)
                                        {
                                            AppSettings.SetProperty("HighestScoreFlappyBird",
                                                respList.Item2?.UsuarioActual?.PuntosString);
                                            HighestScore = AppSettings.GetProperty("HighestScoreFlappyBird");
                                            // Finds the user's row in the list by CodigoUsuario
                                            // and flags it with IsCurrentUser.
                                            var existDfirt = respList
                                                                    .Item2?
                                                                    .Lista?
                                                                    .FirstOrDefault(u => u.CodigoUsuario ==
                                                                        respList.Item2.UsuarioActual.CodigoUsuario);

                                            if (existDfirt != null)
                                            {
                                                existDfirt.IsCurrentUser = true;
                                            }
                                        }
                                        // Items keep the server's order here, whereas
                                        // LoadDataAsync sorts them by Puntos.
                                        Items = new ObservableCollection<UserGameData>(respList.Item2?.Lista);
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
        /// Fetches the leaderboard and sets Items, HighestScore, the name and the error state.
        /// withBusy also toggles IsBusy, which in turn shows or hides the base class loading page.
        /// </summary>
        async Task LoadDataAsync(bool withBusy = false)
        {
            try
            {
                // Clears any earlier error before deciding between the online and offline paths.
                ShowErrorTextMessage = false;
                if (App.IsInternetAvailable)
                {
                    if (!_LoadingData)
                    {
                        // Sets the flag before the first await, so a call arriving during the
                        // delay below already sees a load in progress.
                        _LoadingData = true;
                        IsLoadingScores = true;
                        if (withBusy)
                            IsBusy = true;
                        await Task.Delay(TimeSpan.FromSeconds(0.5));
                        try
                        {
                            var resp = await SessionManager.Instance.GetGameLeaderBoardData(_gameId, AppSettings.GetProperty("Email"));
                            if (resp.Item1)
                            {
                                if (resp.Item2?.UsuarioActual != null)
                                {
                                    // On success, the server's name, score and list replace the
                                    // cached values.
                                    NombreApellidosCurrent = resp.Item2?.UsuarioActual?.Nombre;
                                    AppSettings.SetProperty("HighestScoreFlappyBird", resp.Item2?.UsuarioActual?.PuntosString);
                                    HighestScore = resp.Item2?.UsuarioActual?.PuntosString;


                                    var existDfirt = resp.Item2?.Lista?
                                                                .FirstOrDefault(u => u.CodigoUsuario ==
                                                                resp.Item2.UsuarioActual.CodigoUsuario);

                                    if (existDfirt != null)
                                    {
                                        existDfirt.IsCurrentUser = true;
                                    }

                                }
                                // Sorted by Puntos, highest first: scores 30, 50, 10 become 50,
                                // 30, 10.
                                Items = new ObservableCollection<UserGameData>(resp.Item2?.Lista?.OrderByDescending(u => u.Puntos));
                                IsLoadingScores = false;
                                // An empty list shows the "no scores" text instead of an empty
                                // board.
                                if (Items.Count == 0)
                                {
                                    ShowErrorTextMessage = true;
                                    ErrorTextMessage = "No hay puntuaciones que mostrar";
                                }
                                else
                                {
                                    ShowErrorTextMessage = false;
                                }
                            }
                            else
                            {
                                // When the server reports failure, the cached UserName is shown
                                // and the error flag is raised with empty text.
                                NombreApellidosCurrent = AppSettings.GetProperty("UserName");
                                IsLoadingScores = false;
                                ErrorTextMessage = "";
                                ShowErrorTextMessage = true;
                            }
                        }
                        catch (Exception)
                        {
                            NombreApellidosCurrent = AppSettings.GetProperty("UserName");
                            IsLoadingScores = false;
                            ErrorTextMessage = "Error al obtener los datos del servidor";
                            ShowErrorTextMessage = true;
                        }
                        // Cleanup runs after both success and a caught exception. _LoadingData is
                        // released before the final one-second delay, so a new load can start
                        // during that delay.
                        if (IsBusy)
                            IsBusy = false;
                        IsLoadingScores = false;
                        _LoadingData = false;
                        await Task.Delay(TimeSpan.FromSeconds(1));

                    }
                }
                else
                {
                    // The offline path leaves _LoadingData and IsBusy untouched and only shows the
                    // no-internet text.
                    NombreApellidosCurrent = AppSettings.GetProperty("UserName");
                    ErrorTextMessage = "No hay internet disponible";
                    ShowErrorTextMessage = true;
                    IsLoadingScores = false;
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Runs RefreshCommand without waiting for it, so it behaves like a refresh, using
        /// IsRefreshing and no busy page.
        /// </summary>
        async Task ExecuteLoadAgainFromServerCommand()
        {
            RefreshCommand.Execute(null);
        }

    }
}
