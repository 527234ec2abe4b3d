/*
 * Lays out an offer as a white rounded card: a 180-high cropped picture above a bold title and a
 * pink line for its duration.
 */
using Xamarin.Forms;

namespace Dortevel.Views.Offerts
{
    /// <summary>
    /// One offer of OffertPage's list (a Post): its picture, its description and how long it
    /// lasts.
    /// </summary>
    public class ArticleItemTemplate : ContentView
    {
        public ArticleItemTemplate()
        {
            Padding = new Thickness(10, 8);

            // AspectFill scales the picture to cover the whole width at this fixed height,
            // cropping whatever overflows instead of leaving bands.
            var image = new Image { Aspect = Aspect.AspectFill, HeightRequest = 180 };
            image.SetBinding(Image.SourceProperty, "BackgroundImage");

            var title = new Label { FontSize = 16, FontAttributes = FontAttributes.Bold, TextColor = Color.Black };
            title.SetBinding(Label.TextProperty, "Title");

            var when = new Label { FontSize = 13, TextColor = Color.FromHex("#F5B7C4") };
            when.SetBinding(Label.TextProperty, "When");

            // The frame has no padding, so the picture reaches the card's edges; only the inner
            // text stack adds the 10-unit margins.
            Content = new Frame
            {
                Padding = 0,
                CornerRadius = 6,
                HasShadow = false,
                BackgroundColor = Color.White,
                Content = new StackLayout
                {
                    Spacing = 4,
                    Children =
                    {
                        image,
                        new StackLayout { Padding = new Thickness(10, 4, 10, 10), Spacing = 2, Children = { title, when } }
                    }
                }
            };
        }
    }
}
