/*
 * Lays out a gift as a two-column grid: a fixed 60-unit picture column on the left, and a star
 * column that takes the remaining width for the name stacked over the points line.
 */
using Xamarin.Forms;

namespace Dortevel.Views.MyBees
{
    /// <summary>
    /// One row of MyBeesPage's gift list. Its BindingContext is a PremiosVigentes from the
    /// MeliponasV2 answer: the prize picture (imagen), its name (nombre) and the points it took
    /// (puntos).
    /// </summary>
    public class giftItemView : ContentView
    {
        public giftItemView()
        {
            var image = new Image
            {
                WidthRequest = 60,
                HeightRequest = 60,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center
            };
            image.SetBinding(Image.SourceProperty, "Imagen");

            // Long prize names wrap onto further lines inside the star column instead of pushing
            // the layout wider.
            var name = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                TextColor = Color.FromHex("#0F71A4"),
                LineBreakMode = LineBreakMode.WordWrap
            };
            name.SetBinding(Label.TextProperty, "Nombre");

            var points = new Label
            {
                FontSize = 13,
                TextColor = Color.Gray
            };
            // The points are formatted into a sentence, so a Puntos of 150 shows as "Premio de 150
            // puntos".
            points.SetBinding(Label.TextProperty, new Binding("Puntos", stringFormat: "Premio de {0} puntos"));

            var texts = new StackLayout
            {
                Spacing = 2,
                VerticalOptions = LayoutOptions.Center,
                Children = { name, points }
            };

            // The first column is 60 wide, the same as the image's requested size, so the picture
            // fills it and the text starts 12 units after it (the column spacing).
            var grid = new Grid
            {
                Padding = new Thickness(20, 8),
                ColumnSpacing = 12,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(60) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            grid.Children.Add(image, 0, 0);
            grid.Children.Add(texts, 1, 0);

            Content = grid;
        }
    }
}
