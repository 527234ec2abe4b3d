/*
 * Hosts a game inside a web view and wires it to a view model. The constructor builds the view
 * model and registers callbacks on the web view: a new high score runs the save-score command, and
 * a scores request opens the ranking page. The view model's TapGame event is forwarded to the web
 * view. Each time the page appears, the view model is notified, two callbacks are registered
 * again, and the badge and bar height are refreshed.
 */
using Dortevel.Model;
using Dortevel.ViewModels;
using System;
using Dortevel.Views.Base;
using Dortevel.Helpers;

using Xamarin.Forms;

namespace Dortevel.Views.Games
{
    public partial class GamesPage
	{
        string _gameid = "";
		public GamesPage (string gameId) : base(true)
		{
            // Kept so the ranking page can be opened for the same game later.
            _gameid = gameId;
            var option = GameOption.Flappybird;
            if (gameId == "2")
            {
                option = GameOption.Flappybird;
            }
            InitializeComponent ();
            BindingContext = new GamesViewModel(option);
            cWebView.RegisterAction(OnNewHightScore);
            cWebView.RegisterScoreAction(OnScores);
            cWebView.RegisterShowScoreAction(OnShowScore);
            cWebView.RegisterTapOkBtnAction(OnTapOkBtn);
            (this.BindingContext  as GamesViewModel).TapGame += TapGame;
        }
        async void OnScores()
        {
            // When IsInvite is set, an alert asking the user to sign in is shown instead of the
            // ranking page.
            if(!AppSettings.GetBoleanProperty("IsInvite"))
                await NavigationPageHelper.Instance.PushAsync(new RankingPage(_gameid), true);
            else
                await Application.Current.MainPage.DisplayAlert("Dortevel", "Inicia sesión para guardar tus puntos.", "Ok");
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (this.BindingContext is GamesViewModel vm)
            {
                vm.OnAppearing();
                // Registered again here as well as in the constructor, so the page still receives
                // high scores and score requests each time it reappears.
                cWebView.RegisterAction(OnNewHightScore);
                cWebView.RegisterScoreAction(OnScores);
            }
            this.IconNotificationBadge(AppSettings.GetIntegerProperty("IconNotificationBadge"));
            (this.BindingContext as GamesViewModel).BarHeight = Xamarin.Forms.PlatformConfiguration.AndroidSpecific.AppCompat.NavigationPage.GetBarHeight(this);
        }
        /// <summary>
        /// The web view passes the score as text, and that string goes unchanged to the save
        /// command.
        /// </summary>
        void OnNewHightScore(string score)
        {
            (this.BindingContext as GamesViewModel).OnSaveScoreCommand.Execute(score);
        }
        void TapGame()
        {
            cWebView.TapGame();
        }
        void OnShowScore()
        {
        }
        void OnTapOkBtn()
        {
        }
        void Button_Clicked(object sender, EventArgs e)
        {
            OnScores();
        }
    }
}
