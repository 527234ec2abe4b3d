/*
 * Backs a screen offering up to two games fetched through SessionManager, plus retry and
 * navigation. The constructor starts LoadGamesAsycn without awaiting it. That method hides both
 * game slots, calls GetGames, fills slot 1 from the first returned game and slot 2 from the
 * second, and on a failed response or an exception shows a retry message with ShowLoadAgain. The
 * commands push pages through NavigationPageHelper, and the refresh command reruns the same load.
 * The picture and header sizes are computed from App.WidthScreen on every read.
 */
using Dortevel.Helpers;
using Dortevel.Views.Games;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Linq;
using FFImageLoading;
using Dortevel.Services;
using Dortevel.Model;
using Dortevel.ViewModels.Base;

namespace Dortevel.ViewModels.Games
{
    public class GameSelectorViewModel : BaseViewModel
    {
        #region ICommands
        ICommand _onSelectCommand;
        ICommand _onRankingCommand;
        ICommand _refreshCommand;
        #endregion

        #region Atributos Privados
        private string _game1Title;
        private string _game2Title;
        private string _game1Image;
        private string _game2Image;
        private string _game1ID;
        private string _game2ID;
        private bool _game1ShowRanking;
        private bool _game2ShowRanking;
        /// <summary>
        /// Both slots start visible, but every load sets them to false before fetching and back to
        /// true only for games actually returned.
        /// </summary>
        private bool _hasGame1 = true;
        private bool _hasGame2 = true;

        private string _game1Color;
        private string _game2Color;

        private bool _isLoading;
        private bool _showLoadAgain;
        private string _textMessage = "";
        #endregion

        public GameSelectorViewModel()
        {
            this.PageName = "Seleccionar Juego";
            // Not awaited, so the constructor returns while loading continues; the method catches
            // its own exceptions and resets IsLoading itself.
            LoadGamesAsycn();
        }

        #region Atributos Publicos
        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public bool HasGame1
        {
            get => _hasGame1;
            set => SetProperty(ref _hasGame1, value);
        }

        public bool HasGame2
        {
            get => _hasGame2;
            set => SetProperty(ref _hasGame2, value);
        }

        public string Game1Title
        {
            get => _game1Title;
            set => SetProperty(ref _game1Title, value);
        }

        public string Game2Title
        {
            get => _game2Title;
            set => SetProperty(ref _game2Title, value);
        }

        public string Game1Image
        {
            get => _game1Image;
            set => SetProperty(ref _game1Image, value);
        }


        public string Game2Image
        {
            get => _game2Image;
            set => SetProperty(ref _game2Image, value);
        }


        public string Game1ID
        {
            get => _game1ID;
            set => SetProperty(ref _game1ID, value);
        }


        public string Game2ID
        {
            get => _game2ID;
            set => SetProperty(ref _game2ID, value);
        }

        public string Game1Color
        {
            get => _game1Color;
            set => SetProperty(ref _game1Color, value);
        }


        public string Game2Color
        {
            get => _game2Color;
            set => SetProperty(ref _game2Color, value);
        }

        public string TextMessage
        {
            get => _textMessage;
            set => SetProperty(ref _textMessage, value);
        }

        public bool ShowLoadAgain
        {
            get => _showLoadAgain;
            set => SetProperty(ref _showLoadAgain, value);
        }


        public bool Game1ShowRanking
        {
            get => _game1ShowRanking;
            set => SetProperty(ref _game1ShowRanking, value);
        }

        public bool Game2ShowRanking
        {
            get => _game2ShowRanking;
            set => SetProperty(ref _game2ShowRanking, value);
        }

        public double WidthPic
        {
            get => App.WidthScreen;
        }
        /// <summary>
        /// Keeps a 2:1 width-to-height ratio; for example, a screen width of 400 gives a height of
        /// 200.
        /// </summary>
        public double HeightPic
        {
            get => App.WidthScreen*0.5;
        }
        public double WidthFrame
        {
            get => App.WidthScreen;
        }
        public double ImageHeaderHeight
        {
            get => App.WidthScreen * 0.5;
        }
        #endregion

        #region ICommands
        /// <summary>
        /// Each command is created on first access and cached in its field, so later reads return
        /// the same instance.
        /// </summary>
        public ICommand OnSelectCommand =>
         _onSelectCommand ?? (_onSelectCommand = new Xamarin.Forms.Command<string>(ExecuteOnSelectCommand));
        public ICommand OnRankingCommand =>
         _onRankingCommand ?? (_onRankingCommand = new Xamarin.Forms.Command<string>(ExecuteOnRankingCommand));

        public ICommand RefreshCommand =>
         _refreshCommand ?? (_refreshCommand = new Xamarin.Forms.Command<object>(ExecuteRefreshCommand));
        #endregion

        #region ICommand Handlers
        async void ExecuteOnRankingCommand(string gameOption)
        {
            // The command parameter is passed to RankingPage unchanged.
            await NavigationPageHelper.Instance.PushAsync(new RankingPage(gameOption), true);
        }
        async void ExecuteOnSelectCommand(string gameOption)
        {
            // Compares the parameter as a string. Only "1" opens ConitoGamePage; any other value,
            // including null, opens GamesPage with that value.
            if (gameOption == "1")
            {
                await NavigationPageHelper.Instance.PushAsync(new ConitoGamePage(), true);
            }
            else
            {
                await NavigationPageHelper.Instance.PushAsync(new GamesPage(gameOption), true);
            }
           
        }

        async void ExecuteRefreshCommand(object obj)
        {
            // Awaiting here makes the refresh handler finish only after the reload has set
            // IsLoading back to false.
            await LoadGamesAsycn();
        }
        #endregion

        async Task LoadGamesAsycn()
        {
            try
            {
                IsLoading = true;
                TextMessage = "Cargando Juegos...";
                ShowLoadAgain = false;
                // Hiding the slots and ranking buttons first keeps the previous result off screen
                // during the fetch. Titles, images and IDs from the previous load stay in their
                // fields until overwritten.
                HasGame1 = false;
                HasGame2 = false;

                Game1ShowRanking = false;
                Game2ShowRanking = false;

                var response = await SessionManager.Instance.GetGames();
                if (response.Success) {
                    TextMessage = "";
                    // If Games or Juegos is null, the null-conditional chain yields a null count,
                    // and the comparison with 0 is false, so slot 1 stays hidden.
                    if (response.Games?.Juegos?.Count > 0)
                    {
                        var game = response.Games?.Juegos?.FirstOrDefault();
                        HasGame1 = true;
                        Game1Title = game.Nombre;
                        Game1Image = game.Imagen;
                        Game1ID = game.Id.ToString();
                        Game1Color = Xamarin.Forms.Color.Transparent.ToHex();
                        // The ranking button is hidden only for the game with Id 1. For example,
                        // Id 1 gives false and Id 2 gives true.
                        Game1ShowRanking = game.Id != 1;




                        var forceExecute = new FFImageLoading.Forms.CachedImage().Source = game.Imagen;
                    }

                    // Slot 2 is filled only when there are at least two entries, taken from index
                    // 1. Any entries after the second are ignored.
                    if (response.Games?.Juegos?.Count > 1)
                    {
                        var game = response.Games?.Juegos?[1];
                        HasGame2 = true;
                        Game2Title = game.Nombre;
                        Game2Image = game.Imagen;
                        Game2ID = game.Id.ToString();
                        Game2Color = Xamarin.Forms.Color.Transparent.ToHex();
                        Game2ShowRanking = game.Id != 1;
                    }
                }
                else
                {
                    // A response with Success false gets the same message and retry button as the
                    // exception path below.
                    TextMessage = "No se pudo cargar los juegos por el momento. Por favor inténtelo de nuevo.";
                    ShowLoadAgain = true;
                }

            }
            catch (Exception ex)
            {
                TextMessage = "No se pudo cargar los juegos por el momento. Por favor inténtelo de nuevo.";
                ShowLoadAgain = true;
            }
            // Reached after success, after a failed response and after a caught exception, since
            // the catch does not rethrow, so the loading indicator is always cleared.
            IsLoading = false;
        }
    }
}
