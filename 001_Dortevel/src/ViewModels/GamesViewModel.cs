/*
 * Drives a game page that loads a game from a URL and keeps a high score. The constructor maps the
 * GameOption to a source URL, a local or remote flag, and a game id. The layout properties derive
 * row heights and a button margin from the display size, the platform and the reported hardware
 * model. The page sends scores as strings through OnSaveScoreCommand. That command compares each
 * score with a stored best, which it fetches from the leaderboard service until it gets one. On a
 * new record it stores the score, shows it and, when the IsLoginIn setting is true, posts it to
 * the server and reads the server's value back.
 */
using Dortevel.Enums;
using Dortevel.Helpers;
using Dortevel.Interfaces;
using Dortevel.Model;
using Dortevel.Services;
using Dortevel.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dortevel.ViewModels
{
    public class GamesViewModel : BaseViewModel
    {
        private bool _isLoading;

        private string _source;

        private GameOption _gameOptions;

        private bool _isLocal;

        private Command _saveScoreCommand;

        private string _highestScore;

        private string _gameId;

        /// <summary>
        /// Set once a leaderboard read returns an entry for the current user; until then, each new
        /// score retries that read.
        /// </summary>
        private bool _alreadyGetHightScore;

        private ObservableCollection<UserGameData> _items = new ObservableCollection<UserGameData>();

        private Thickness _marginBottomButton = new Thickness(0);

        /// <summary>
        /// Holds the last score string handled. It is set before any await, so the same score
        /// arriving again during the save is dropped.
        /// </summary>
        private string currentNewScore = string.Empty;
        private Command _tapOnSpace;
        /// <summary>
        /// Invoked by TapOnSpaceCommand; while it is null, taps do nothing.
        /// </summary>
        public Action TapGame;

        public GamesViewModel(GameOption gameOption)
        {
            PageName = "Juego Abejazos";
            _alreadyGetHightScore = false;
            _gameOptions = gameOption;
            // The game id is the enum's integer value as text, so an option with value 3 gives
            // "3"; it keys both the leaderboard reads and the score saves.
            _gameId = $"{(int)gameOption}";
            // Options without a case here leave UrlSource null and IsLocal false.
            switch (gameOption)
            {
                case GameOption.DorvafenBotella:
                    // The first three options take their address from the platform's IBaseUrl
                    // service; the null-conditional leaves UrlSource null when no such service is
                    // registered.
                    UrlSource = DependencyService.Get<IBaseUrl>()?.Get("");
                    IsLocal = true;
                    break;
                case GameOption.TowerGame:
                    UrlSource = DependencyService.Get<IBaseUrl>()?.Get("");
                    IsLocal = true;
                    break;
                case GameOption.Flappybird:
                    UrlSource = DependencyService.Get<IBaseUrl>()?.Get("");
                    IsLocal = true;
                    break;
                case GameOption.Plane:
                    // These two options load from remote addresses and set IsLocal to false.
                    IsLocal = false;
                    UrlSource = "http://game.webxinxin.com/plane/";
                    break;
                case GameOption.Starship:
                    IsLocal = false;
                    UrlSource = "http://game.webxinxin.com/starship/";
                    break;
            }
        }

        public string UrlSource
        {
            get => _source;
            set
            {
                SetProperty(ref _source, value);
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public bool IsLocal
        {
            get => _isLocal;
            set => SetProperty(ref _isLocal, value);
        }

        public string HighestScore
        {
            get => _highestScore;
            set => SetProperty(ref _highestScore, value);
        }

        private int _barHeight;
        public int BarHeight
        {
            get { return _barHeight; }
            set
            {
                // SetProperty returns true only when the value changed, so the HeightRow2
                // notification is raised only on a real change.
                if (SetProperty(ref _barHeight, value))
                {
                    OnPropertyChanged("HeightRow2");
                }
            }
        }

        public Thickness MarginBottonButton
        {
            get { return _marginBottomButton; }
            set
            {
                SetProperty(ref _marginBottomButton, value);
            }
        }

        public GridLength HeightRow2
        {
            get
            {
                // The starting height uses logical units, pixels divided by density: 700 or more
                // gives 600 and anything below gives 480. For example, 1334 px at density 2 is 667
                // and gets 480.
                int height = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density >= 700 ? 600 : 480;
                // Model names are matched as substrings, so a longer name is tested before any
                // shorter name it contains; otherwise the shorter test would match first and
                // assign its height.
                string hardwareMode = DependencyService.Get<IManagerAppVersion>().HardwareMode();

                if (hardwareMode.IndexOf("iPhone SE") >= 0)
                {
                    height = 480;
                    // The getter also sets the bottom-button margin as a side effect, but only for
                    // these two matches; every other model keeps the current margin.
                    MarginBottonButton = new Thickness(0, -40, 0, 0);
                }
                else if (hardwareMode.IndexOf("iPhone 5") >= 0)
                {
                    height = 480;
                    MarginBottonButton = new Thickness(0, -40, 0, 0);
                }
                else if (hardwareMode.IndexOf("iPhone 6 Plus") >= 0)
                {
                    height = 600;
                }
                else if (hardwareMode.IndexOf("iPhone 6S Plus") >= 0)
                {
                    height = 600;
                }
                else if (hardwareMode.IndexOf("iPhone 7 Plus") >= 0)
                {
                    height = 600;
                }
                else if (hardwareMode.IndexOf("iPhone 6") >= 0)
                {
                    height = 480;
                }
                else if (hardwareMode.IndexOf("iPhone 7") >= 0)
                {
                    height = 480;
                }
                else if (hardwareMode.IndexOf("iPhone 11 Pro Max") >= 0)
                {
                    height = 480;
                }
                else if (hardwareMode.IndexOf("iPhone 11") >= 0)
                {
                    height = 640;
                }

                // On Android the model-based height is ignored. The row uses the logical screen
                // height minus the navigation and status bar heights, scaled by 0.7 up to 480,
                // 0.85 up to 700 and 0.9 above, so 680 available gives 578.
                if (Device.RuntimePlatform == Device.Android)
                {
                    var minusHeight = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density - App.NavBarHeight - App.StatusBarHeight;
                    if (minusHeight <= 480)
                        return new GridLength(minusHeight * 0.7f);
                    else if (minusHeight <= 700)
                        return new GridLength(minusHeight * 0.85);
                    else
                        return new GridLength(minusHeight * 0.9);
                }
                else
                    return new GridLength(height);
            }
        }

        public GridLength HeightRow
        {
            get
            {
                // Row height is the logical screen height capped at 480: 400 stays 400 and 800
                // becomes 480.
                if ((DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density) < 480)
                    return new GridLength(DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density);
                else
                    return new GridLength(480);
            }
        }

        public ObservableCollection<UserGameData> Items
        {
            get { return _items; }
            set
            {
                SetProperty(ref _items, value);
            }
        }

        public Command OnSaveScoreCommand
        {
            // Created as Command<string>, so the bound parameter arrives as the score text.
            get => _saveScoreCommand ?? (_saveScoreCommand = new Command<string>(ExecuteOnSaveScoreCommand));
        }

        public Command TapOnSpaceCommand
        {
            get => _tapOnSpace ?? (_tapOnSpace = new Command<object>(ExecuteTapOnSpaceCommand));
        }

        void ExecuteTapOnSpaceCommand(object obj)
        {
            TapGame?.Invoke();
        }

        private bool _savingScore;
        public bool SavingScore
        {
            get { return _savingScore; }
            // Unlike the other setters, this one raises the notification on every assignment, even
            // when the value is unchanged.
            set
            {
                _savingScore = value;
                OnPropertyChanged("SavingScore");
            }
        }

        private async void ExecuteOnSaveScoreCommand(string newScore)
        {
            // Nothing happens while the IsInvite setting is true.
            if (!AppSettings.GetBoleanProperty("IsInvite"))
            {
                if (_savingScore && currentNewScore == newScore)
                {
                    return;
                }

                // A score equal to the last one handled is ignored whether or not a save is in
                // flight, so a score reported twice triggers only one pass.
                if (currentNewScore == newScore)
                    return;

                SavingScore = true;
                currentNewScore = newScore;
                if (!_alreadyGetHightScore)
                {
                    try
                    {
                        // The leaderboard value overwrites the locally stored best score before
                        // the comparison below; a failed read is only logged and leaves the stored
                        // value as it was.
                        var sessionsResponse = await Services.SessionManager.Instance.GetGameLeaderBoardData(_gameId, AppSettings.GetProperty("Email"));
                        if (sessionsResponse.Item1)
                        {
                            if (sessionsResponse.Item2?.UsuarioActual != null)
                            {
                                AppSettings.SetProperty("HighestScoreFlappyBird", sessionsResponse.Item2?.UsuarioActual?.PuntosString);

                                _alreadyGetHightScore = true;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Debug.WriteLine(e.Message);
                    }
                }

                int highestScore;
                int recentScore;

                // TryParse leaves 0 for missing or unparsable text, so with no stored best any
                // positive score wins, and an unparsable new score never wins. With 120 stored and
                // 150 received, 150 is saved.
                int.TryParse(AppSettings.GetProperty("HighestScoreFlappyBird"), out highestScore);
                int.TryParse(newScore, out recentScore);

                if (recentScore > highestScore)
                {
                    //--Save the highest score in the app
                    AppSettings.SetProperty("HighestScoreFlappyBird", newScore);
                    HighestScore = newScore;

                    // Only sessions with the IsLoginIn setting true reach the server; all others
                    // keep the record locally.
                    if (AppSettings.GetBoleanProperty("IsLoginIn") && !AppSettings.GetBoleanProperty("IsInvite"))
                    {
                        try
                        {
                            var responseScoreSave = await SessionManager.Instance.SaveGameScore(_gameId, AppSettings.GetProperty("Email"), recentScore.ToString());
                            if (responseScoreSave.Item1)
                            {
                                // After a successful save the leaderboard is read again, and its
                                // value replaces both the stored and the shown score, so the
                                // server's figure takes precedence over the local one.
                                var sessionsResponse = await Services.SessionManager.Instance.GetGameLeaderBoardData(_gameId, AppSettings.GetProperty("Email"));
                                if (sessionsResponse.Item1)
                                {
                                    if (sessionsResponse.Item2?.UsuarioActual != null)
                                    {
                                        AppSettings.SetProperty("HighestScoreFlappyBird", sessionsResponse.Item2?.UsuarioActual?.PuntosString);
                                        HighestScore = AppSettings.GetProperty("HighestScoreFlappyBird");
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            System.Diagnostics.Debug.WriteLine(e.Message);
                        }
                    }
                }
                // The awaited calls above catch their own exceptions, so this reset runs after
                // every pass that gets past the duplicate checks.
                SavingScore = false;
            }
        }
    }
}
