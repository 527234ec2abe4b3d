/*
 * Builds one menu row as a four-column grid (colour bar, icon, name, badge), with every visual
 * value bound by name to a MainMenuCategory. The same row can therefore take each item's colours,
 * sizes, text and badge count without any code of its own.
 */
using Xamarin.Forms;

namespace Dortevel.Views.Navigation
{
    /// <summary>
    /// Menu row for the polls entry of MainMenuPage (a MainMenuCategory with
    /// IsButtonTextNoAvailable): its colour bar, name, and the count of new polls when there are
    /// any.
    /// </summary>
    public class PollMenuCategory : ContentView
    {
        public PollMenuCategory()
        {
            var bar = new BoxView { WidthRequest = 10, HorizontalOptions = LayoutOptions.Start };
            bar.SetBinding(BoxView.ColorProperty, nameof(Model.MainMenuCategory.BackgroundColor));

            var icon = new Image { VerticalOptions = LayoutOptions.Center };
            // The icon's width comes from each item's WidthImage, and its column is Auto-sized, so
            // that column grows or shrinks with it.
            icon.SetBinding(WidthRequestProperty, nameof(Model.MainMenuCategory.WidthImage));
            icon.SetBinding(Image.SourceProperty, nameof(Model.MainMenuCategory.BackgroundImage));

            var name = new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
            name.SetBinding(Label.TextProperty, nameof(Model.MainMenuCategory.Name));
            name.SetBinding(Label.TextColorProperty, nameof(Model.MainMenuCategory.NameColor));
            name.SetBinding(Label.FontSizeProperty, nameof(Model.MainMenuCategory.FontSize));

            var badge = new Badge { BadgeAutoHide = true, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(0, 0, 20, 0) };
            badge.SetBinding(Badge.BadgeTextProperty, nameof(Model.MainMenuCategory.Badge));
            // The badge's background binds the same BackgroundColor as the bar, so the count
            // matches the row's accent colour.
            badge.SetBinding(Badge.BadgeBackgroundColorProperty, nameof(Model.MainMenuCategory.BackgroundColor));

            // Column 0 is fixed at 10, matching the bar's WidthRequest. The star column holds the
            // name and takes the remaining width, pushing the badge to the right edge, where its
            // margin keeps it 20 units in.
            var grid = new Grid
            {
                ColumnSpacing = 20,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(10) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            // The row background (RowColor) is bound separately from the accent colour
            // (BackgroundColor) that the bar and badge use.
            grid.SetBinding(BackgroundColorProperty, nameof(Model.MainMenuCategory.RowColor));
            grid.Children.Add(bar, 0, 0);
            grid.Children.Add(icon, 1, 0);
            grid.Children.Add(name, 2, 0);
            grid.Children.Add(badge, 3, 0);
            Content = grid;
        }
    }
}
