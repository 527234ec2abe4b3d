/*
 * Builds a rating page in code, bound to a new NpsStarOption123ViewModel. A scrolling column holds
 * a title, five centered star buttons, the rating text, a category list shown only while IsLoading
 * is false, a spinner for loading and a send button. Back and close icon buttons sit over it on a
 * background image, and orientation states change its spacing.
 */
using Dortevel.Effects;
using Dortevel.ViewModels.Nps;

using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Nps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StarOptions123Page : ContentPage
    {
        private StarOptions123Page thisPage;

        private void InitializeComponent()
        {
            thisPage = this;
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetFlyoutBehavior(this, FlyoutBehavior.Disabled);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new NpsStarOption123ViewModel();

            var backgroundImage = new Image
            {
                Source = "wt_backgroung_image",
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };

            var contentLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 30
            };

            var orientationStates = new VisualStateGroup();

            var landscapeState = new VisualState { Name = "Landscape" };
            landscapeState.StateTriggers.Add(new OrientationStateTrigger { Orientation = Xamarin.Forms.Internals.DeviceOrientation.Landscape });
            landscapeState.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = ByIdiom(LayoutOptions.StartAndExpand, LayoutOptions.CenterAndExpand) });
            landscapeState.Setters.Add(new Setter { Property = View.MarginProperty, Value = ByIdiom(new Thickness(30, 0), new Thickness(230, 0)) });
            landscapeState.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = ByIdiom(new Thickness(0, 10), new Thickness(0, 150)) });
            orientationStates.States.Add(landscapeState);

            var portraitState = new VisualState { Name = "Portrait" };
            portraitState.StateTriggers.Add(new OrientationStateTrigger { Orientation = Xamarin.Forms.Internals.DeviceOrientation.Portrait });
            portraitState.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = ByIdiom(LayoutOptions.StartAndExpand, LayoutOptions.StartAndExpand) });
            portraitState.Setters.Add(new Setter { Property = View.MarginProperty, Value = ByIdiom(new Thickness(15, 0), new Thickness(120, 0)) });
            portraitState.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = ByIdiom(new Thickness(0, 20), new Thickness(0, 100)) });
            orientationStates.States.Add(portraitState);

            VisualStateManager.GetVisualStateGroups(contentLayout).Add(orientationStates);

            var titleGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 1,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Margin = new Thickness(0, 50, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            titleGrid.Children.Add(new Image { Source = "register_leftindicator", Style = (Style)GetResource("ImageTextStyle") }, 0, 0);
            titleGrid.Children.Add(new Image { Source = "register_rightindicator", Style = (Style)GetResource("ImageTextStyle") }, 2, 0);

            var titleLabel = new Label
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                TextColor = Color.FromRgb(29, 54, 101),
                FontSize = ByIdiom(22d, 38d),
                FontFamily = (string)GetResource("VinylOTRegularFontFamily"),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = "CALIFICA EL SERVICIO DE" },
                        new Span { Text = Environment.NewLine },
                        new Span { Text = "DORTEVEL QUERIDO CAFÉ" }
                    }
                }
            };
            titleGrid.Children.Add(titleLabel, 1, 0);
            contentLayout.Children.Add(titleGrid);

            var starsGrid = new Grid
            {
                ColumnSpacing = 3,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            for (int star = 1; star <= 5; star++)
            {
                starsGrid.Children.Add(CreateStarButton(star.ToString()), star, 0);
            }
            contentLayout.Children.Add(starsGrid);

            var ratingLabel = new Label
            {
                Margin = new Thickness(0, 12, 0, 0),
                TextColor = Color.FromRgb(0, 113, 164),
                FontSize = 25,
                FontFamily = (string)GetResource("VinylOTRegularFontFamily"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(ratingLabel, 4);
            Grid.SetColumn(ratingLabel, 0);
            Grid.SetColumnSpan(ratingLabel, 3);
            ratingLabel.SetBinding(Label.TextProperty, "CalificacionTexto");
            contentLayout.Children.Add(ratingLabel);

            var categoriesLayout = new StackLayout();
            categoriesLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading", converter: (IValueConverter)GetResource("BoolInverse")));
            categoriesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Categories");
            BindableLayout.SetItemTemplate(categoriesLayout, CreateCategoryNpsTemplate());
            contentLayout.Children.Add(categoriesLayout);

            var loadingIndicator = new ActivityIndicator
            {
                IsRunning = true,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
            contentLayout.Children.Add(loadingIndicator);

            var sendButton = new Button
            {
                Text = "ENVIAR",
                Style = (Style)GetResource("SendNpsButton")
            };
            sendButton.SetBinding(Button.CommandProperty, "SendCommand");
            contentLayout.Children.Add(sendButton);

            var scrollView = new ScrollView { Content = contentLayout };
            Grid.SetRow(scrollView, 0);
            Grid.SetRowSpan(scrollView, 2);

            var mainGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            mainGrid.Effects.Add(new SafeAreaPaddingEffect { SafeAreOn = SafeAreaPaddingEffect.EffectOn.Both });
            mainGrid.Children.Add(scrollView);
            mainGrid.Children.Add(CreateIconButton("\uF124", "OnBackCommand", LayoutOptions.StartAndExpand));
            mainGrid.Children.Add(CreateIconButton("\uF129", "OnCloseCommand", LayoutOptions.EndAndExpand));

            var rootGrid = new Grid();
            rootGrid.Children.Add(backgroundImage);
            rootGrid.Children.Add(mainGrid);

            Content = rootGrid;
        }

        /// <summary>
        /// The star's number is both the command parameter and the converter parameter, so the
        /// trigger swaps in star_fill whenever the converter returns true for StarOption.
        /// </summary>
        private ImageButton CreateStarButton(string value)
        {
            var button = new ImageButton();
            button.SetBinding(VisualElement.IsEnabledProperty, "StarNps");
            button.Style = (Style)GetResource("StarImageButtonStyle");
            button.SetBinding(ImageButton.CommandProperty, "OnStarCommand");
            button.CommandParameter = value;

            var filledTrigger = new DataTrigger(typeof(ImageButton))
            {
                Binding = new Binding("StarOption", converter: (IValueConverter)GetResource("IsValueGreaterThanOrEqualToBool"), converterParameter: value),
                Value = true
            };
            filledTrigger.Setters.Add(new Setter { Property = ImageButton.SourceProperty, Value = ImageSource.FromFile("star_fill") });
            button.Triggers.Add(filledTrigger);

            return button;
        }

        private ImageButton CreateIconButton(string glyph, string commandPath, LayoutOptions horizontalOptions)
        {
            var button = new ImageButton
            {
                Style = (Style)GetResource("ButtonNpsStyle"),
                HorizontalOptions = horizontalOptions,
                Source = new FontImageSource
                {
                    Glyph = glyph,
                    Size = 35,
                    Color = Color.FromRgb(29, 54, 101),
                    FontFamily = (string)GetResource("IoniconsFontFamily")
                }
            };
            button.SetBinding(ImageButton.CommandProperty, commandPath);

            return button;
        }

        /// <summary>
        /// OnIdiom converts to T on return, so the phone or tablet value is fixed when called;
        /// ByIdiom(22d, 38d) gives 22 on a phone and 38 on a tablet.
        /// </summary>
        private static T ByIdiom<T>(T phone, T tablet)
        {
            return new OnIdiom<T> { Phone = phone, Tablet = tablet };
        }
    }
}
