/*
 * Builds, in code, the row template for a list on the home page. Each row is a three-column grid
 * holding a map icon, a label bound to ListText and a label bound to Distancia. FindStaticResource
 * supplies the font families, looking in the page's resources before the application's.
 */
using System.Runtime.CompilerServices;
using Dortevel.Model;
using Dortevel.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

using Map = Xamarin.Forms.Maps.Map;
using Position = Xamarin.Forms.Maps.Position;
using Rg.Plugins.Popup.Extensions;
using Dortevel.Views.Base;

namespace Dortevel.Views.Home
{
    public partial class HomePage : BasePage
    {
        /// <summary>
        /// The factory lambda runs once per created cell, so every row gets its own grid and
        /// labels, and their bindings resolve against that row's item.
        /// </summary>
        private DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                // # of columns / define the grid
                var gridOuter = new Grid
                {
                    Margin = new Thickness(26, 10, 0, 10),
                    Padding = new Thickness(0),
                    ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*,Auto"),
                    ColumnSpacing = 10.0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };
                // The icon sits in column 0 ("Auto") because it is never given a column, so that
                // column is only as wide as the 12-unit-high, aspect-fit image.
                var resultIcon = new Image
                {
                    Margin = new Thickness(0, 2, 0, 0),
                    Aspect = Aspect.AspectFit,
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 12,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Source = ImageSource.FromFile("mapicon"),
                    VerticalOptions = LayoutOptions.StartAndExpand,
                };

                gridOuter.Children.Add(resultIcon);
         


                // labels
                var labelIndex = new Xamarin.Forms.Label
                {
                    CharacterSpacing = 2.0,
                    FontFamily = (string)FindStaticResource("ClearfaceGothicLTMediumFontFamily"),
                    FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("11"),
                    HorizontalOptions = LayoutOptions.Start,
                };

                // Column 1 is the star column, so the index text takes whatever width the icon and
                // distance columns leave.
                Grid.SetColumn(labelIndex, 1);
                // A binding with only a Path reads from the cell's BindingContext, which is the
                // list item shown in that row.
                labelIndex.SetBinding(Xamarin.Forms.Label.TextProperty,
                    new Binding
                    {
                        Path = "ListText",
                    });
                // The colour components are doubles from 0 to 1, not bytes from 0 to 255; an alpha
                // of 1 makes the colour opaque.
                labelIndex.SetValue(Xamarin.Forms.Label.TextColorProperty, new Xamarin.Forms.Color(0f, 0.4431372582912445, .6431372761726379d, 1d));
                labelIndex.SetValue(Xamarin.Forms.View.VerticalOptionsProperty, Xamarin.Forms.LayoutOptions.StartAndExpand);

                gridOuter.Children.Add(labelIndex);

                var labelDistance = new Xamarin.Forms.Label
                {
                    Margin = new Thickness(0, 0, 20, 0),
                    FontFamily = (string)FindStaticResource("VinylOTRegularFontFamily"),
                    FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("12"),
                    HorizontalOptions = LayoutOptions.End
                };

                // Column 2 is "Auto", so it widens to fit the distance text, and the 20-unit right
                // margin keeps that text off the row's edge.
                Grid.SetColumn(labelDistance, 2);
                labelDistance.SetBinding(Xamarin.Forms.Label.TextProperty,
                    new Binding
                    {
                        Path = "Distancia",
                    });
                labelDistance.SetValue(Xamarin.Forms.Label.TextColorProperty, new Xamarin.Forms.Color(.1137254908680916d, .2117647081613541d, .3960784375667572d, 1d));
                // End pins the distance to the bottom of the row, while the index label stays at
                // the top.
                labelDistance.SetValue(Xamarin.Forms.View.VerticalOptionsProperty, Xamarin.Forms.LayoutOptions.End);
                gridOuter.Children.Add(labelDistance);

                // The grid is wrapped in a ViewCell because the template has to produce a cell for
                // each row.
                return new Xamarin.Forms.ViewCell { View = gridOuter };
            });
            }

        /// <summary>
        /// Keys defined on this page override application-wide entries with the same name.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The indexer throws if the key is missing from the application resources too.
            return Application.Current.Resources[key];
        }
    }
}
