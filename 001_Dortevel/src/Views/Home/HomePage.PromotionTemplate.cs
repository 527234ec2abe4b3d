/*
 * Builds a DataTemplate that turns each promotion item into a padded grid holding a white, rounded
 * frame with the item's image above a fixed-height "DETALLE" caption. Tapping the frame runs a
 * command from the page's binding context and passes the item itself as the parameter. The padding
 * and image source are bound to the item's ItemPadding and ImageHome properties.
 */
using Dortevel.Effects;
using Dortevel.Services;
using Dortevel.Views.Base;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace Dortevel.Views.Home
{
    public partial class HomePage : BasePage
    {
        private DataTemplate CreatePromotionTemplate()
        {
            // The factory runs once for each realized item, so every item gets its own controls
            // and gesture recognizer, and the font lookup below also repeats for each item.
            return new DataTemplate(() =>
            {
                var container = new Grid();
                container.SetBinding(Xamarin.Forms.Layout.PaddingProperty, "ItemPadding");

                var frame = new Frame
                {
                    Margin = 0,
                    Padding = 0,
                    BackgroundColor = Color.White,
                    BorderColor = Color.LightGray,
                    CornerRadius = 10,
                    HasShadow = false,
                    IsClippedToBounds = true,
                    WidthRequest = 200
                };

                var tapGesture = new TapGestureRecognizer();
                // Inside the template the BindingContext is the item rather than the page, so the
                // command is reached through homePage's BindingContext instead.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnPromotionCommand", source: homePage));
                // The path "." passes the whole bound item as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tapGesture);

                var contentGrid = new Grid
                {
                    Margin = 0,
                    Padding = 0,
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                // Row 0 takes whatever height row 1's fixed 40 units leave; for example, a
                // 200-high frame gives the image 160.
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });

                var image = new CachedImage
                {
                    Margin = 0,
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                image.SetBinding(CachedImage.SourceProperty, "ImageHome");
                Grid.SetRow(image, 0);
                contentGrid.Children.Add(image);

                var detailLayout = new StackLayout
                {
                    Margin = 0,
                    Padding = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(detailLayout, 1);

                object fontFamily;
                // The page's resources are checked first and the application's second; if neither
                // has the key, fontFamily stays null and the label uses the default font.
                if (!Resources.TryGetValue("VinylOTRegularFontFamily", out fontFamily))
                {
                    Application.Current.Resources.TryGetValue("VinylOTRegularFontFamily", out fontFamily);
                }

                var detailLabel = new Label
                {
                    CharacterSpacing = -1,
                    FontFamily = fontFamily as string,
                    FontSize = 17,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Text = "DETALLE",
                    TextColor = Color.FromHex("#1D3665"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                detailLayout.Children.Add(detailLabel);
                contentGrid.Children.Add(detailLayout);

                // IsClippedToBounds on the frame clips the image to the 10-unit rounded corners.
                frame.Content = contentGrid;
                container.Children.Add(frame);
                return container;
            });
        }
    }
}
