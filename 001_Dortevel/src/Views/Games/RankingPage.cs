/*
 * Builds the leaderboard screen in code and binds every control by property name to a
 * RankingViewModel made from the game id. The page holds two panels under a fixed title: the
 * scores panel (player header, spinner, error box and list) and the guest panel. ShowScores drives
 * the scores panel directly and the guest panel through BoolInverseConverter. Inside the scores
 * panel, IsLoadingScores drives the spinner directly and the list through the same converter. Each
 * list item gets a row from BuildRow, bound to the item's own properties by string paths.
 */
using Dortevel.Converters;
using Dortevel.Helpers;
using Dortevel.ViewModels.Games;
using Dortevel.Views.Base;
using Xamarin.Forms;

namespace Dortevel.Views.Games
{
    /// <summary>
    /// Leaderboard of one game (RankingViewModel): the player's name and best score on top, then
    /// the scores list, best first, with the player's own row highlighted. Pull to refresh, or
    /// "Reintentar" after an error, loads it again. Guests see an invitation to sign in instead.
    /// </summary>
    public class RankingPage : BasePage
    {
        public RankingPage(string gameId) : base(false)
        {
            BackgroundColor = Color.FromHex("#F9EA7D");
            // Every binding made in BuildContent resolves against this view model, which the
            // content tree inherits once Content is set. The game id goes only to the view model;
            // the page keeps no copy of it.
            BindingContext = new RankingViewModel(gameId);
            Content = BuildContent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Re-reads the stored badge count each time the page appears, so a count that changed
            // while the page was hidden shows on return.
            IconNotificationBadge(AppSettings.GetIntegerProperty("IconNotificationBadge"));
        }

        View BuildContent()
        {
            // One converter instance serves both inverted bindings: the list's (against
            // IsLoadingScores) and the guest panel's (against ShowScores).
            var inverse = new BoolInverseConverter();

            // Player header.
            var initial = new Label
            {
                FontSize = 28,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The header binds three view model values: this initial in the orange circle, the
            // full name, and the best score.
            initial.SetBinding(Label.TextProperty, nameof(RankingViewModel.FirstLetterCurrent));
            var initialFrame = new Frame
            {
                BackgroundColor = Color.FromHex("#EE7F31"),
                CornerRadius = 30,
                WidthRequest = 60,
                HeightRequest = 60,
                Padding = 0,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                Content = initial
            };

            var name = new Label { FontSize = 18, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center };
            name.SetBinding(Label.TextProperty, nameof(RankingViewModel.NombreApellidosCurrent));

            var best = new Label { FontSize = 16, TextColor = Color.FromHex("#EE7F31"), HorizontalTextAlignment = TextAlignment.Center };
            // The number is formatted into the text, so a HighestScore of 120 shows as "PUNTUACIÓN
            // 120".
            best.SetBinding(Label.TextProperty, new Binding(nameof(RankingViewModel.HighestScore), stringFormat: "PUNTUACIÓN {0}"));

            // Scores list.
            var list = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = Color.Transparent,
                IsPullToRefreshEnabled = true,
                ItemTemplate = new DataTemplate(() => new ViewCell { View = BuildRow() })
            };
            // Pulling the list runs RefreshCommand. The pull spinner follows IsRefreshing, so it
            // stays until the view model sets that value to false.
            list.SetBinding(ListView.ItemsSourceProperty, nameof(RankingViewModel.Items));
            list.SetBinding(ListView.RefreshCommandProperty, nameof(RankingViewModel.RefreshCommand));
            list.SetBinding(ListView.IsRefreshingProperty, nameof(RankingViewModel.IsRefreshing));
            // The list is hidden while scores load. The spinner binds the same flag without
            // inversion, so the two take turns in the same spot.
            list.SetBinding(IsVisibleProperty, new Binding(nameof(RankingViewModel.IsLoadingScores), converter: inverse));
            // Clears the selection on every tap, so no row stays marked as selected and tapping
            // the same row again still registers as a tap.
            list.ItemTapped += (sender, e) => ((ListView)sender).SelectedItem = null;

            var loading = new ActivityIndicator { Color = Color.FromHex("#EE7F31"), HorizontalOptions = LayoutOptions.Center };
            loading.SetBinding(ActivityIndicator.IsRunningProperty, nameof(RankingViewModel.IsLoadingScores));
            loading.SetBinding(IsVisibleProperty, nameof(RankingViewModel.IsLoadingScores));

            var errorText = new Label { HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.FromHex("#EE7F31") };
            errorText.SetBinding(Label.TextProperty, nameof(RankingViewModel.ErrorTextMessage));
            var retry = new Button { Text = "Reintentar", BackgroundColor = Color.FromHex("#EE7F31"), TextColor = Color.White, Margin = new Thickness(40, 0) };
            retry.SetBinding(Button.CommandProperty, nameof(RankingViewModel.LoadAgainFromServerCommand));
            var error = new StackLayout { Spacing = 10, Padding = new Thickness(20), Children = { errorText, retry } };
            // This box's visibility comes only from ShowErrorTextMessage. The page does not hide
            // the list or the spinner when the box shows, and "Reintentar" calls the view model's
            // reload command.
            error.SetBinding(IsVisibleProperty, nameof(RankingViewModel.ShowErrorTextMessage));

            var scores = new StackLayout
            {
                Spacing = 8,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { initialFrame, name, best, loading, error, list }
            };
            // When ShowScores is false, the header, spinner, error box and list all hide together,
            // leaving only the title and the guest panel.
            scores.SetBinding(IsVisibleProperty, nameof(RankingViewModel.ShowScores));

            // Guests: sign-in invitation.
            var message = new Label
            {
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#EE7F31")
            };
            message.SetBinding(Label.TextProperty, nameof(RankingViewModel.UpMessage));
            var tap = new TapGestureRecognizer();
            // A tap on the invitation text runs the view model's OnTapMessage command; the text
            // itself is UpMessage.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(RankingViewModel.OnTapMessage));
            message.GestureRecognizers.Add(tap);
            var guest = new StackLayout { Padding = new Thickness(30), VerticalOptions = LayoutOptions.CenterAndExpand, Children = { message } };
            guest.SetBinding(IsVisibleProperty, new Binding(nameof(RankingViewModel.ShowScores), converter: inverse));

            return new StackLayout
            {
                Padding = new Thickness(15, 20, 15, 0),
                Children =
                {
                    new Label { Text = "PUNTAJES", FontSize = 22, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center },
                    scores,
                    guest
                }
            };
        }

        /// <summary>
        /// Called through the DataTemplate each time the ListView needs a new cell. The string
        /// paths "Nombre", "PuntosString" and "IsCurrentUser" must match the item type's property
        /// names, or the bound values stay empty.
        /// </summary>
        static View BuildRow()
        {
            var player = new Label { FontSize = 15, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = TextAlignment.Center };
            player.SetBinding(Label.TextProperty, "Nombre");

            var points = new Label { FontSize = 15, FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Center };
            // The score text is shown exactly as the item supplies it; no format is applied here.
            points.SetBinding(Label.TextProperty, "PuntosString");

            var row = new Frame
            {
                Padding = new Thickness(12, 8),
                Margin = new Thickness(0, 2),
                CornerRadius = 6,
                HasShadow = false,
                BackgroundColor = Color.White,
                Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { player, points } }
            };
            // While IsCurrentUser is true, the row's background becomes #FEC561. When it is false,
            // the trigger's setter is undone and the white set above returns, so a reused cell
            // does not keep the highlight.
            var mine = new DataTrigger(typeof(Frame)) { Binding = new Binding("IsCurrentUser"), Value = true };
            mine.Setters.Add(new Setter { Property = BackgroundColorProperty, Value = Color.FromHex("#FEC561") });
            row.Triggers.Add(mine);
            return row;
        }
    }
}
