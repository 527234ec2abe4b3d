/*
 * Loads the user's loyalty level and accumulated visits from the session service and fills three
 * level models, using built-in defaults when the server returns fewer levels or fails. It also
 * exposes the colors, text and bar width of a progress panel toward the next level. LoadDataAsync
 * runs from the constructor, from OnAppearing when a stored reload flag is set, and from the
 * refresh command. It writes UserState, the level models and the visit counters, which
 * ShowLever2Info and ShowLever3Info then read. The button text those two methods set is later
 * compared by ExecuteShowNextBenefitsCommand to pick a popup. Size properties scale images and
 * items from the display width in device-independent units.
 */
using System;
using System.Threading.Tasks;
using Dortevel.Enums;
using Dortevel.Helpers;
using Dortevel.Model.Api;
using Dortevel.Resx;
using Dortevel.Services;
using Dortevel.ViewModels.Base;
using Dortevel.Views;
using LanbeLia.Models;
using LanbeLia.Services;
using SessionManager = LanbeLia.Services.SessionManager;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dortevel.ViewModels
{
    /// <summary>
    /// Bound to a view that assigns ScrollToEnd; the load, progress and popup methods all share
    /// state through the fields below.
    /// </summary>
    public class MiDortevelViewModel : BaseViewModel
    {
        /// <summary>
        /// Seeded from the locally stored level when a load starts, then replaced by the server's
        /// level on success or by Level1 on failure.
        /// </summary>
        private MiDortevelLevel _userState;

        private Color _nextStateInfoBarBackColor = Color.Gray;

        private Color _nextStateInfoBarColor = Color.Gray;

        private Color _nextStateInfoBarTextColor = Color.Gray;

        private string _nextStateInfoBarPercentage = "";

        /// <summary>
        /// Width in device-independent units of the filled part of the bar, equal to
        /// WidthScreenPercentage times the progress fraction.
        /// </summary>
        private double _nextStateInfoBarPercentageFrame;

        private string _nextStateInfoText = "";

        private string _nextStateInfoLogoImage = "";

        private string _nextStateInfoButtonText = "";

        private bool _showNextStateInfoButton;

        /// <summary>
        /// Full track width for the bar: screen width in device-independent units minus 80,
        /// computed once when the view model is created. For example, 1080 px at density 3 gives
        /// 360 - 80 = 280.
        /// </summary>
        private double WidthScreenPercentage = ((DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density) - 80);

        private Command _showCurrentBenefits;

        private Command _onNextUserStatesCommand;

        private Command _onShowNextBenefitsCommand;

        private Command _refreshCommand;

        /// <summary>
        /// Blocks overlapping loads; it stays true for five seconds after each load finishes.
        /// </summary>
        private bool _loadingData;

        private bool _isRefreshing;

        private bool _showNextStatesInfo;

        private MyLevelResponse _myLevelData;

        /// <summary>
        /// Progress fraction from 0 to 1 toward the shown level, written by ShowLever2Info and
        /// ShowLever3Info.
        /// </summary>
        private double _nextStateInfoBarPercentageValue;

        /// <summary>
        /// Set to 0 at the start of every load, so this initial value is read only if a progress
        /// method runs before the first load reaches that point.
        /// </summary>
        private int _currentVisits = 2;

        private LevelModel _currentLevel;

        /// <summary>
        /// Visit thresholds for levels 2 and 3. The defaults match the fallback level models and
        /// are replaced by parsing VisitasRequeridas after a successful load.
        /// </summary>
        private int _visitsLevel2 = 5;

        private int _visitsLevel3 = 10;

        private int _visitsLevel4 = 15;

        private LevelModel _level1;

        private LevelModel _level2;

        private LevelModel _level3;

        /// <summary>
        /// Key of a stored boolean that tells OnAppearing whether to reload.
        /// </summary>
        private const string ReloadData = "reloadmidorteveldata";

        /// <summary>
        /// Assigned by the view and invoked after the next-level panel is shown; null is allowed
        /// because the call uses ?.Invoke.
        /// </summary>
        public Action ScrollToEnd;

        /// <summary>
        /// Clears the reload flag, then starts a load without awaiting it, so the constructor
        /// returns before any data arrives.
        /// </summary>
        public MiDortevelViewModel()
        {
            AppMobileSettings.SetSecureProperty(ReloadData, false);
            LoadDataAsync();
        }

        /// <summary>
        /// async void because it overrides a void method. The reload runs only when the last load
        /// failed, since LoadDataAsync stores !IsSuccess under ReloadData.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();
            if (AppMobileSettings.GetSecureProperty(ReloadData))
            {
                await LoadDataAsync();
            }
        }

        #region Properties

        public MiDortevelLevel UserState
        {
            get => _userState;
            set => SetProperty(ref _userState, value);
        }

        public bool ShowNextStatesInfo
        {
            get => _showNextStatesInfo;
            set => SetProperty(ref _showNextStatesInfo, value);
        }

        public MyLevelResponse MyLevelData
        {
            get => _myLevelData;
            set => SetProperty(ref _myLevelData, value);
        }

        public LevelModel CurrentLevel
        {
            get => _currentLevel;
            set => SetProperty(ref _currentLevel, value);
        }

        public LevelModel Level1
        {
            get => _level1;
            set => SetProperty(ref _level1, value);
        }

        public LevelModel Level2
        {
            get => _level2;
            set => SetProperty(ref _level2, value);
        }

        public LevelModel Level3
        {
            get => _level3;
            set => SetProperty(ref _level3, value);
        }

        public Color NextStateInfoBarBackColor
        {
            get => _nextStateInfoBarBackColor;
            set => SetProperty(ref _nextStateInfoBarBackColor, value);
        }

        public Color NextStateInfoBarColor
        {
            get => _nextStateInfoBarColor;
            set => SetProperty(ref _nextStateInfoBarColor, value);
        }

        public Color NextStateInfoBarTextColor
        {
            get => _nextStateInfoBarTextColor;
            set => SetProperty(ref _nextStateInfoBarTextColor, value);
        }

        public string NextStateInfoBarPercentage
        {
            get => _nextStateInfoBarPercentage;
            set => SetProperty(ref _nextStateInfoBarPercentage, value);
        }

        public double NextStateInfoBarPercentageFrame
        {
            get => _nextStateInfoBarPercentageFrame;
            set => SetProperty(ref _nextStateInfoBarPercentageFrame, value);
        }

        public string NextStateInfoText
        {
            get => _nextStateInfoText;
            set => SetProperty(ref _nextStateInfoText, value);
        }

        public string NextStateInfoLogoImage
        {
            get => _nextStateInfoLogoImage;
            set => SetProperty(ref _nextStateInfoLogoImage, value);
        }

        public string NextStateInfoButtonText
        {
            get => _nextStateInfoButtonText;
            set => SetProperty(ref _nextStateInfoButtonText, value);
        }

        public bool ShowNextStateInfoButton
        {
            get => _showNextStateInfoButton;
            set => SetProperty(ref _showNextStateInfoButton, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        /// <summary>
        /// Screen width in device-independent units; for example, 1080 px at density 3 gives 360.
        /// </summary>
        public double WidthScreen => (DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density);

        /// <summary>
        /// Background height is the width times a fixed ratio; a width of 360 gives about 369.6.
        /// </summary>
        public double Heightback => WidthScreen * 1.0266666412353516;

        /// <summary>
        /// Three fifths of the width, so 360 gives 216; HeightMainImage scales this value by a
        /// fixed ratio.
        /// </summary>
        public double WidthMainImage => WidthScreen / 5 * 3;

        public double HeightMainImage => WidthMainImage * 1.2981072664260864;

        /// <summary>
        /// Four items across after 20 units of margin: (360 - 20) / 4 = 85.
        /// </summary>
        public double WidthItem => ((DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density) - 20) / 4;

        /// <summary>
        /// Same width as WidthItem times 1.296875, so 85 gives 110.234375.
        /// </summary>
        public double HeightItem => (((DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density) - 20) / 4) * 1.296875;

        #endregion

        #region Commands

        /// <summary>
        /// Each command is created on first access and cached in its backing field, so later reads
        /// return the same instance.
        /// </summary>
        public Command ShowCurrentBenefits => _showCurrentBenefits ?? (_showCurrentBenefits = new Command(ExecuteShowCurrentBenefits));

        /// <summary>
        /// Generic command; the view's CommandParameter must be the string "2" or "3" for
        /// ExecuteNextUserStatesCommand to act.
        /// </summary>
        public Command OnNextUserStatesCommand => _onNextUserStatesCommand ?? (_onNextUserStatesCommand = new Command<string>(ExecuteNextUserStatesCommand));

        public Command OnShowNextBenefitsCommand => _onShowNextBenefitsCommand ?? (_onShowNextBenefitsCommand = new Command(ExecuteShowNextBenefitsCommand));

        public Command RefreshCommand => _refreshCommand ?? (_refreshCommand = new Command(ExecuteRefreshCommand));

        #endregion

        #region Methods

        /// <summary>
        /// Opens a popup with the current level's benefits, mapping Level1, Level2 and Level3 to
        /// Niveles index 0, 1 and 2. When the server list has that entry and its BeneficiosVigentes
        /// is not blank, the generic popup shows that text; otherwise a built-in popup for that
        /// level opens. Any other UserState opens nothing.
        /// </summary>
        private async void ExecuteShowCurrentBenefits(object obj)
        {
            switch (UserState)
            {
                case MiDortevelLevel.Level1:
                    // The count check runs first, so the index is never read past the end of the
                    // list.
                    if ((MyLevelData?.Niveles?.Count ?? 0) > 0 && !string.IsNullOrWhiteSpace(MyLevelData?.Niveles[0]?.BeneficiosVigentes))
                    {
                        await Shell.Current.Navigation.PushPopupAsync(new MiDortevel4BenefitsPopupPage(MyLevelData?.Niveles[0]?.BeneficiosVigentes));
                    }
                    else
                    {
                        await Shell.Current.Navigation.PushPopupAsync(new MiDortevel1BenefitsPopupPage());
                    }
                    break;
                case MiDortevelLevel.Level2:
                    if ((MyLevelData?.Niveles?.Count ?? 0) > 1 && !string.IsNullOrWhiteSpace(MyLevelData?.Niveles[1]?.BeneficiosVigentes))
                    {
                        await Shell.Current.Navigation.PushPopupAsync(new MiDortevel4BenefitsPopupPage(MyLevelData?.Niveles[1]?.BeneficiosVigentes));
                    }
                    else
                    {
                        await Shell.Current.Navigation.PushPopupAsync(new MiBellerixBenefitsPopupPage());
                    }
                    break;
                case MiDortevelLevel.Level3:
                    if ((MyLevelData?.Niveles?.Count ?? 0) > 2 && !string.IsNullOrWhiteSpace(MyLevelData?.Niveles[2]?.BeneficiosVigentes))
                    {
                        await Shell.Current.Navigation.PushPopupAsync(new MiDortevel4BenefitsPopupPage(MyLevelData?.Niveles[2]?.BeneficiosVigentes));
                    }
                    else
                    {
                        await Shell.Current.Navigation.PushPopupAsync(new MiDortevel3BenefitsPopupPage());
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Chooses the popup by comparing NextStateInfoButtonText with the resource titles. It
        /// therefore depends on ShowLever2Info or ShowLever3Info having set that text for a Level1
        /// or Level2 user. If the text matches neither title, nothing opens.
        /// </summary>
        private async void ExecuteShowNextBenefitsCommand(object obj)
        {
            if (NextStateInfoButtonText == AppResources.ShowBenefitsLevel2Title)
            {
                if ((MyLevelData?.Niveles?.Count ?? 0) > 1 && !string.IsNullOrWhiteSpace(MyLevelData?.Niveles[1]?.Beneficios))
                {
                    // Passes the server's Beneficios for the next level together with that level's
                    // server id; a blank or missing entry falls back to the built-in popup.
                    await Shell.Current.Navigation.PushPopupAsync(new MiDortevelNext1BenefitsPopupPage(MyLevelData?.Niveles[1]?.Beneficios, AppResources.Level2ServerID));
                }
                else
                {
                    await Shell.Current.Navigation.PushPopupAsync(new MiDortevelNext2BenefitsPopupPage());
                }
            }
            else if (NextStateInfoButtonText == AppResources.ShowBenefitsLevel3Title)
            {
                if ((MyLevelData?.Niveles?.Count ?? 0) > 2 && !string.IsNullOrWhiteSpace(MyLevelData?.Niveles[2]?.Beneficios))
                {
                    await Shell.Current.Navigation.PushPopupAsync(new MiDortevelNext1BenefitsPopupPage(MyLevelData?.Niveles[2]?.Beneficios, AppResources.Level3ServerID));
                }
                else
                {
                    await Shell.Current.Navigation.PushPopupAsync(new MiDortevelNext3BenefitsPopupPage());
                }
            }
        }

        /// <summary>
        /// Handles a tap on a level button. "2" is ignored for Level3 users, because ShowLever2Info
        /// sets no text for them; "3" is accepted for every level. Any other value leaves the panel
        /// unchanged.
        /// </summary>
        private async void ExecuteNextUserStatesCommand(string buttonLevelPressed)
        {
            if (buttonLevelPressed == "2" && UserState != MiDortevelLevel.Level3)
            {
                ShowLever2Info();
            }
            else if (buttonLevelPressed == "3")
            {
                ShowLever3Info();
            }
            // The panel is visible once either progress method has run, and the 0.3-second wait
            // comes before the view is scrolled to the end.
            if (ShowNextStatesInfo)
            {
                await Task.Delay(TimeSpan.FromSeconds(0.3));
                ScrollToEnd?.Invoke();
            }
            else
            {
                ShowNextStatesInfo = false;
            }
        }

        /// <summary>
        /// Marks a pull-to-refresh so LoadDataAsync skips IsBusy. If a load ran within the previous
        /// five seconds, LoadDataAsync returns at once and the refresh indicator is cleared
        /// immediately.
        /// </summary>
        private async void ExecuteRefreshCommand(object obj)
        {
            IsRefreshing = true;
            await LoadDataAsync();
            IsRefreshing = false;
        }

        /// <summary>
        /// Loads level data and refreshes every bound level property; a call made while
        /// _loadingData is set returns at once. Exceptions inside the try are caught and dropped,
        /// and IsBusy is reset in finally.
        /// </summary>
        private async Task LoadDataAsync()
        {
            if (_loadingData)
            {
                return;
            }

            _loadingData = true;
            if (!IsRefreshing)
            {
                IsBusy = true;
            }
            try
            {
                // Shows the locally stored level while the request is pending; the server result
                // replaces it below.
                UserState = Helper.GetLevelFromLocalString();
                _currentVisits = 0;
                // The response carries IsSuccess and, on success, the data in SuccessResponse.
                var response = await SessionManager.Instance.MyLevel();
                if (response.IsSuccess)
                {
                    MyLevelData = response.SuccessResponse;
                    // Each level is taken from the server list by position when it is present,
                    // otherwise from a default with thresholds 0, 5 and 10. A list of two entries,
                    // for example, yields server Level1 and Level2 and the default Level3.
                    if ((MyLevelData?.Niveles?.Count ?? 0) > 0)
                    {
                        Level1 = MyLevelData.Niveles[0];
                    }
                    else
                    {
                        Level1 = new LevelModel()
                        {
                            Id = "1",
                            Nombre = "cuate",
                            Imagen = "level1_main_image",
                            VisitasRequeridas = "0"
                        };
                    }

                    if ((MyLevelData?.Niveles?.Count ?? 0) > 1)
                    {
                        Level2 = MyLevelData.Niveles[1];
                    }
                    else
                    {
                        Level2 = new LevelModel()
                        {
                            Id = "2",
                            Nombre = "compa",
                            Imagen = "level2_main_image",
                            VisitasRequeridas = "5"
                        };
                    }

                    if ((MyLevelData?.Niveles?.Count ?? 0) > 2)
                    {
                        Level3 = MyLevelData.Niveles[2];
                    }
                    else
                    {
                        Level3 = new LevelModel()
                        {
                            Id = "3",
                            Nombre = "mero mero",
                            Imagen = "level3_main_image",
                            VisitasRequeridas = "10"
                        };
                    }

                    // The server's current level is stored locally first, so the next load starts
                    // from it, and is then mapped to the enum.
                    Helper.SetLevelToLocalStringFromServerId(MyLevelData?.NivelActual);
                    UserState = Helper.GetLevelFromServerId(MyLevelData?.NivelActual);

                    // TryParse writes 0 when the text is null or not a number, so a missing
                    // threshold becomes 0. The progress methods then treat any positive visit
                    // count as complete and never divide by that zero.
                    int.TryParse(MyLevelData?.VisitasAcumuladas, out _currentVisits);
                    int.TryParse(Level2?.VisitasRequeridas, out _visitsLevel2);
                    int.TryParse(Level3?.VisitasRequeridas, out _visitsLevel3);

                    // A UserState outside the three levels leaves CurrentLevel unchanged.
                    switch (UserState)
                    {
                        case MiDortevelLevel.Level1:
                            CurrentLevel = Level1;
                            break;
                        case MiDortevelLevel.Level2:
                            CurrentLevel = Level2;
                            break;
                        case MiDortevelLevel.Level3:
                            CurrentLevel = Level3;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // On failure the counters, the stored level and all three level models reset
                    // to Level1 defaults. Existing MyLevelData is kept and replaced by an empty
                    // response only when none was loaded yet.
                    _currentVisits = 0;
                    _visitsLevel2 = 5;
                    _visitsLevel3 = 10;
                    if (MyLevelData == null)
                    {
                        MyLevelData = new MyLevelResponse() { };
                    }
                    Helper.SetLevelToLocalStringFromServerId("cuate");
                    UserState = MiDortevelLevel.Level1;
                    Level1 = new LevelModel()
                    {
                        Id = "1",
                        Nombre = "cuate",
                        Imagen = "level1_main_image",
                        VisitasRequeridas = "0"
                    };
                    Level2 = new LevelModel()
                    {
                        Id = "2",
                        Nombre = "compa",
                        Imagen = "level2_main_image",
                        VisitasRequeridas = "5"
                    };
                    Level3 = new LevelModel()
                    {
                        Id = "3",
                        Nombre = "mero mero",
                        Imagen = "level3_main_image",
                        VisitasRequeridas = "10"
                    };
                    CurrentLevel = Level1;
                }

                // Written after either branch, so a failed load followed by a successful one
                // clears the pending retry.
                AppMobileSettings.SetSecureProperty(ReloadData, !response.IsSuccess);

                // Level2 and Level3 users get the progress panel for their own level at once;
                // Level1 users see nothing until they tap a level button.
                if (UserState != MiDortevelLevel.Level1)
                {
                    if (UserState == MiDortevelLevel.Level2)
                    {
                        ShowLever2Info();
                    }
                    else
                    {
                        ShowLever3Info();
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
            // The five-second delay runs after IsBusy is cleared, so during that time any further
            // load, from refresh or OnAppearing, returns without fetching.
            await Task.Delay(TimeSpan.FromSeconds(5));
            _loadingData = false;
        }

        /// <summary>
        /// Fills the progress panel toward the level-2 threshold. For example, 2 of 5 visits gives
        /// 3 missing, fraction 0.4, label "2/5" and the Level2 bar color. 0 visits gives fraction 0
        /// and the neutral bar color, and 6 visits clamps to fraction 1 with 0 missing.
        /// </summary>
        private void ShowLever2Info()
        {
            ShowNextStatesInfo = true;
            var missingVisits = _visitsLevel2 - _currentVisits;
            if (_currentVisits == 0)
            {
                _nextStateInfoBarPercentageValue = 0;
            }
            else if (_currentVisits < _visitsLevel2)
            {
                _nextStateInfoBarPercentageValue = (double)_currentVisits / (double)_visitsLevel2;
            }
            else
            {
                _nextStateInfoBarPercentageValue = 1;
                missingVisits = 0;
            }

            // Colors are read from application resources by key and cast to Color.
            NextStateInfoBarBackColor = (Color)Application.Current.Resources["DortevelBarBackgroundColor"];
            NextStateInfoBarTextColor = (Color)Application.Current.Resources["DortevelBarTextColor"];
            if (_nextStateInfoBarPercentageValue <= 0)
            {
                NextStateInfoBarColor = (Color)Application.Current.Resources["DortevelBarColor"];
            }
            else
            {
                NextStateInfoBarColor = (Color)Application.Current.Resources["Level2BarColor"];
            }

            // For example, a 280-unit track at fraction 0.4 gives a filled part 112 units wide.
            NextStateInfoBarPercentageFrame = WidthScreenPercentage * _nextStateInfoBarPercentageValue;
            // A Level2 user sees the visits still needed with the keep-level wording and no
            // button. A Level1 user sees the reach-level wording and a button whose text
            // ExecuteShowNextBenefitsCommand later matches. For a Level3 user only the bar and
            // ShowNextStatesInfo change.
            if (UserState == MiDortevelLevel.Level2)
            {
                NextStateInfoBarPercentage = $"{_currentVisits}/{_visitsLevel2}";
                // Singular wording is chosen only when exactly one visit is missing.
                NextStateInfoText = $"{(missingVisits == 1 ? AppResources.MissVisitsSingularTextPart1 : AppResources.MissVisitsTextPart1)} {missingVisits} {(missingVisits == 1 ? AppResources.VisitSring : AppResources.VisitsSring)} {AppResources.MissVisitsToKeepTextPart2}";
                NextStateInfoLogoImage = "level2_logo1.svg";
                ShowNextStateInfoButton = false;
            }
            else if (UserState == MiDortevelLevel.Level1)
            {
                NextStateInfoBarPercentage = $"{_currentVisits}/{_visitsLevel2}";
                NextStateInfoText = $"{(missingVisits == 1 ? AppResources.MissVisitsSingularTextPart1 : AppResources.MissVisitsTextPart1)} {missingVisits} {(missingVisits == 1 ? AppResources.VisitSring : AppResources.VisitsSring)} {AppResources.MissVisitsTextPart2}";
                NextStateInfoLogoImage = "level2_logo1.svg";
                NextStateInfoButtonText = AppResources.ShowBenefitsLevel2Title;
                ShowNextStateInfoButton = true;
            }
        }

        /// <summary>
        /// Same calculation against the level-3 threshold. For example, 4 of 10 visits gives 6
        /// missing, fraction 0.4 and label "4/10", while 10 or more clamps to fraction 1 with 0
        /// missing.
        /// </summary>
        private void ShowLever3Info()
        {
            ShowNextStatesInfo = true;
            var missingVisits = _visitsLevel3 - _currentVisits;
            if (_currentVisits == 0)
            {
                _nextStateInfoBarPercentageValue = 0;
            }
            else if (_currentVisits < _visitsLevel3)
            {
                _nextStateInfoBarPercentageValue = (double)_currentVisits / (double)_visitsLevel3;
            }
            else
            {
                _nextStateInfoBarPercentageValue = 1;
                missingVisits = 0;
            }

            NextStateInfoBarBackColor = (Color)Application.Current.Resources["DortevelBarBackgroundColor"];
            NextStateInfoBarTextColor = (Color)Application.Current.Resources["DortevelBarTextColor"];
            if (_nextStateInfoBarPercentageValue <= 0)
            {
                NextStateInfoBarColor = (Color)Application.Current.Resources["DortevelBarColor"];
            }
            else
            {
                NextStateInfoBarColor = (Color)Application.Current.Resources["Level3BarColor"];
            }

            NextStateInfoBarPercentageFrame = WidthScreenPercentage * _nextStateInfoBarPercentageValue;
            // A Level3 user gets the keep-level wording without a button; every other level gets
            // the reach-level wording and the button titled for level-3 benefits.
            if (UserState == MiDortevelLevel.Level3)
            {
                NextStateInfoBarPercentage = $"{_currentVisits}/{_visitsLevel3}";
                NextStateInfoText = $"{(missingVisits == 1 ? AppResources.MissVisitsSingularTextPart1 : AppResources.MissVisitsTextPart1)} {missingVisits} {(missingVisits == 1 ? AppResources.VisitSring : AppResources.VisitsSring)} {AppResources.MissVisitsToKeepTextPart2}";
                NextStateInfoLogoImage = "level3_logo1.svg";
                ShowNextStateInfoButton = false;
            }
            else
            {
                NextStateInfoBarPercentage = $"{_currentVisits}/{_visitsLevel3}";
                NextStateInfoText = $"{(missingVisits == 1 ? AppResources.MissVisitsSingularTextPart1 : AppResources.MissVisitsTextPart1)} {missingVisits} {(missingVisits == 1 ? AppResources.VisitSring : AppResources.VisitsSring)} {AppResources.MissVisitsTextPart2}";
                NextStateInfoLogoImage = "level3_logo1.svg";
                NextStateInfoButtonText = AppResources.ShowBenefitsLevel3Title;
                ShowNextStateInfoButton = true;
            }
        }
        #endregion
    }
}
