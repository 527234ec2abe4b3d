using Dortevel.Model.Api;
using Xamarin.Forms;

namespace Dortevel.Views
{
    /// <summary>
    /// Full-screen question for the app rating: the chosen rate (1 to 5) is stored with
    /// App.SaveCurrentRate and sent with the next rating check.
    /// </summary>
    public class NpsQuestionFullScreenModal : ContentPage
    {
        public NpsQuestionFullScreenModal(NotificationsDetailResponse message)
        {
            var stars = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };
            for (int rate = 1; rate <= 5; rate++)
            {
                var value = rate.ToString();
                var button = new Button { Text = value };
                button.Clicked += async (s, e) =>
                {
                    App.SaveCurrentRate(value);
                    await Navigation.PopModalAsync();
                };
                stars.Children.Add(button);
            }
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children = { new Label { Text = "¿Cómo calificarías la app?", HorizontalTextAlignment = TextAlignment.Center }, stars }
            };
        }
    }
}
