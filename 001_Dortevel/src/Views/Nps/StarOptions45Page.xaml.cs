/*
 * Builds a star-rating feedback page entirely in code: a title, five star buttons, a rating text
 * and a feedback panel, all bound by property path to an NpsViewModel. The constructor runs
 * InitializeComponent, which assembles the view tree through small helpers that resolve styles,
 * phone or tablet values and platform values. Parts of the panel (header, store bar, editor
 * placeholder, send button color) change only through triggers on the bound StarOption string
 * being "4" or "5". Tapping the frame around the editor moves focus into it.
 */
using Dortevel.Effects;
using Dortevel.ViewModels.Nps;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;

namespace Dortevel.Views.Nps
{
    public partial class StarOptions45Page : ContentPage
    {
        static readonly Color DarkBlue = Color.FromHex("#1D3665");
        static readonly Color LightBlue = Color.FromHex("#0071A4");

        StarOptions45Page thisPage;
        Editor editorExpecienica;

        NpsViewModel model = new NpsViewModel();
        public StarOptions45Page()
        {
            InitializeComponent();
            // Replaces the view model that InitializeComponent assigned, so every binding resolves
            // against the model field.
            BindingContext = model;
        }

        public async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Requires InitializeComponent to have run first, since the editor field is only
            // assigned there.
            this.editorExpecienica.Focus();
        }

        void InitializeComponent()
        {
            thisPage = this;
            StyleId = "thisPage";
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetFlyoutBehavior(this, FlyoutBehavior.Disabled);
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new NpsViewModel();

            // Title
            var titleText = new FormattedString();
            titleText.Spans.Add(new Span { Text = "CALIFICA EL SERVICIO DE" });
            titleText.Spans.Add(new Span { Text = Environment.NewLine });
            titleText.Spans.Add(new Span { Text = "LA TAZA DORADA" });

            var titleLabel = new Label
            {
                Margin = 0,
                Padding = 0,
                TextColor = DarkBlue,
                FontSize = ByIdiom(22d, 38d),
                FontFamily = Resource<string>("VinylOTRegularFontFamily"),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FormattedText = titleText
            };
            Grid.SetColumn(titleLabel, 1);

            var titleGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 1,
                ColumnDefinitions = Columns("Auto,Auto,Auto"),
                Margin = new Thickness(0, 50, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            titleGrid.Children.Add(Indicator("register_leftindicator", 0));
            titleGrid.Children.Add(Indicator("register_rightindicator", 2));
            titleGrid.Children.Add(titleLabel);

            // Stars
            var starsGrid = new Grid
            {
                Margin = ByIdiom(new Thickness(0, 20, 0, 0), new Thickness(0, 60, 0, 0)),
                ColumnSpacing = 3,
                ColumnDefinitions = Columns("*,Auto,Auto,Auto,Auto,Auto,*"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            for (int star = 1; star <= 5; star++)
            {
                string value = star.ToString();
                var starButton = new ImageButton
                {
                    Style = Resource<Style>("StarImageButtonStyle"),
                    CommandParameter = value
                };
                Grid.SetColumn(starButton, star);
                starButton.SetBinding(VisualElement.IsEnabledProperty, "StarNps");
                starButton.SetBinding(ImageButton.CommandProperty, "OnStarCommand");

                var filledTrigger = new DataTrigger(typeof(ImageButton))
                {
                    Binding = new Binding("StarOption",
                        converter: Resource<IValueConverter>("IsValueGreaterThanOrEqualToBool"),
                        converterParameter: value),
                    Value = "True"
                };
                filledTrigger.Setters.Add(new Setter { Property = ImageButton.SourceProperty, Value = ImageSource.FromFile("star_fill") });
                starButton.Triggers.Add(filledTrigger);

                starsGrid.Children.Add(starButton);
            }

            // Rating text
            var ratingLabel = new Label
            {
                Margin = ByIdiom(new Thickness(0, 20), new Thickness(0, 19, 0, 27)),
                TextColor = LightBlue,
                FontSize = ByIdiom(25d, 25d),
                FontFamily = Resource<string>("VinylOTRegularFontFamily"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            ratingLabel.SetBinding(Label.TextProperty, "CalificacionTexto");

            // Experience header
            var experienceLabel = new Label
            {
                Margin = 0,
                Padding = 0,
                Text = "CUENTÁNOS TU EXPERIENCIA",
                TextColor = LightBlue,
                FontFamily = Resource<string>("VinylOTRegularFontFamily"),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = ByPlatform(ByIdiom(18d, 20d), ByIdiom(18d, 18d))
            };
            Grid.SetRow(experienceLabel, 0);
            Grid.SetColumn(experienceLabel, 1);

            var experienceHeader = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 1,
                ColumnDefinitions = Columns("Auto,Auto,Auto"),
                RowDefinitions = Rows("Auto"),
                Margin = ByIdiom(new Thickness(0, 20), new Thickness(25, 40, 25, 30)),
                Padding = 0,
                IsVisible = false,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            experienceHeader.Triggers.Add(StarOptionTrigger(typeof(Grid), "4", VisualElement.IsVisibleProperty, true));
            experienceHeader.Children.Add(Indicator("register_leftindicator", 0));
            experienceHeader.Children.Add(Indicator("register_rightindicator", 2));
            experienceHeader.Children.Add(experienceLabel);

            // Experience editor
            editorExpecienica = new Editor
            {
                StyleId = "editorExpecienica",
                BackgroundColor = Color.Transparent,
                PlaceholderColor = Color.DarkGray,
                TextColor = DarkBlue,
                FontSize = 16,
                AutoSize = EditorAutoSizeOption.TextChanges,
                IsTextPredictionEnabled = false,
                Keyboard = Keyboard.Text,
                FontFamily = Resource<string>("VinylOTRegularFontFamily"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = ByPlatform(100, -1)
            };
            editorExpecienica.SetBinding(Editor.TextProperty, "TextoExperiencia");
            editorExpecienica.Effects.Add(new BorderlessEntryEffect());
            editorExpecienica.Triggers.Add(StarOptionTrigger(typeof(Editor), "4", Editor.PlaceholderProperty, "Escribe aquí tu experiencia"));
            editorExpecienica.Triggers.Add(StarOptionTrigger(typeof(Editor), "5", Editor.PlaceholderProperty, "Escribe aquí tu felicitación"));

            var experienceFrame = new Frame
            {
                Margin = ByIdiom(new Thickness(15, 0, 15, 30), new Thickness(50, 0, 50, 30)),
                Padding = 10,
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                BorderColor = DarkBlue,
                HasShadow = false,
                CornerRadius = 3,
                Content = editorExpecienica
            };
            experienceFrame.Triggers.Add(StarOptionTrigger(typeof(Frame), "5", View.MarginProperty, new Thickness(12, 30, 12, 30)));
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += TapGestureRecognizer_Tapped;
            experienceFrame.GestureRecognizers.Add(tapGesture);

            // Send button
            var sendButton = new Button
            {
                Text = "ENVIAR",
                Margin = new Thickness(80, 0, 80, 30),
                Style = Resource<Style>("SendNpsButton")
            };
            sendButton.SetBinding(Button.CommandProperty, "SendCommand");
            sendButton.Triggers.Add(StarOptionTrigger(typeof(Button), "4", VisualElement.BackgroundColorProperty, Color.FromHex("#52CEE6")));

            var optionsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            optionsLayout.Children.Add(experienceHeader);
            optionsLayout.Children.Add(experienceFrame);
            optionsLayout.Children.Add(sendButton);

            var optionsFrame = new Frame
            {
                Style = Resource<Style>("OptionItemsNps2Frame"),
                Content = optionsLayout
            };
            Grid.SetRow(optionsFrame, 2);

            // Store bar
            var storeLogo = new Image
            {
                HeightRequest = 30,
                WidthRequest = 30,
                Aspect = Aspect.AspectFit,
                IsVisible = false,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            storeLogo.SetBinding(Image.SourceProperty, "TiendaLogo");
            storeLogo.Triggers.Add(StarOptionTrigger(typeof(Image), "4", VisualElement.IsVisibleProperty, true));

            var storeText = new FormattedString();
            storeText.Spans.Add(new Span { Text = "LA TAZA DORADA\n" });
            var storeNameSpan = new Span();
            storeNameSpan.SetBinding(Span.TextProperty, "TiendaNombre");
            storeText.Spans.Add(storeNameSpan);

            var storeLabel = new Label
            {
                TextColor = Color.White,
                FontSize = 14,
                CharacterSpacing = 2.4,
                IsVisible = false,
                FontFamily = Resource<string>("ClearfaceGothicLTMediumFontFamily"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                FormattedText = storeText
            };
            storeLabel.Triggers.Add(StarOptionTrigger(typeof(Label), "4", VisualElement.IsVisibleProperty, true));

            var congratulationLabel = new Label
            {
                TextColor = Color.White,
                FontSize = ByIdiom(16d, 21d),
                IsVisible = false,
                Text = "ENVÍA UNA FELICITACIÓN A LA TIENDA",
                FontFamily = Resource<string>("ClearfaceGothicLTMediumFontFamily"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            congratulationLabel.Triggers.Add(StarOptionTrigger(typeof(Label), "5", VisualElement.IsVisibleProperty, true));

            var storeBar = new StackLayout
            {
                Margin = 0,
                Padding = new Thickness(12, 0),
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                HeightRequest = 50,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = DarkBlue,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(storeBar, 0);
            Grid.SetRowSpan(storeBar, 2);
            storeBar.Children.Add(storeLogo);
            storeBar.Children.Add(storeLabel);
            storeBar.Children.Add(congratulationLabel);

            var optionsGrid = new Grid
            {
                Margin = ByIdiom(new Thickness(0), new Thickness(0, 40, 0, 0)),
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions = Rows("40,10,Auto"),
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            optionsGrid.Children.Add(optionsFrame);
            optionsGrid.Children.Add(storeBar);

            // Scrollable content
            var contentLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical
            };
            VisualStateManager.GetVisualStateGroups(contentLayout).Add(OrientationStates());
            contentLayout.Children.Add(titleGrid);
            contentLayout.Children.Add(starsGrid);
            contentLayout.Children.Add(ratingLabel);
            contentLayout.Children.Add(optionsGrid);

            var scroll = new ScrollView { Content = contentLayout };
            Grid.SetRow(scroll, 0);
            Grid.SetRowSpan(scroll, 2);

            var mainGrid = new Grid
            {
                RowDefinitions = Rows("Auto,*"),
                Margin = 0,
                Padding = 0,
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            mainGrid.Effects.Add(new SafeAreaPaddingEffect { SafeAreOn = SafeAreaPaddingEffect.EffectOn.Both });
            mainGrid.Children.Add(scroll);
            mainGrid.Children.Add(NavigationButton("OnBackCommand", LayoutOptions.StartAndExpand, "\uF124"));
            mainGrid.Children.Add(NavigationButton("OnCloseCommand", LayoutOptions.EndAndExpand, "\uF129"));

            var rootGrid = new Grid();
            rootGrid.Children.Add(new Image
            {
                Source = "wt_backgroung_image",
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            });
            rootGrid.Children.Add(mainGrid);

            Content = rootGrid;
        }

        /// <summary>
        /// Attached to the scrollable content, so its margin, padding and vertical options switch
        /// with device orientation and idiom.
        /// </summary>
        VisualStateGroup OrientationStates()
        {
            var landscape = new VisualState { Name = "Landscape" };
            landscape.StateTriggers.Add(new OrientationStateTrigger { Orientation = Xamarin.Forms.Internals.DeviceOrientation.Landscape });
            landscape.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = ByIdiom(LayoutOptions.StartAndExpand, LayoutOptions.CenterAndExpand) });
            landscape.Setters.Add(new Setter { Property = View.MarginProperty, Value = ByIdiom(new Thickness(30, 0), new Thickness(130, 0)) });
            landscape.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = ByIdiom(new Thickness(0, 10), new Thickness(0, 80)) });

            var portrait = new VisualState { Name = "Portrait" };
            portrait.StateTriggers.Add(new OrientationStateTrigger { Orientation = Xamarin.Forms.Internals.DeviceOrientation.Portrait });
            portrait.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = ByIdiom(LayoutOptions.StartAndExpand, LayoutOptions.StartAndExpand) });
            portrait.Setters.Add(new Setter { Property = View.MarginProperty, Value = ByIdiom(new Thickness(30, 0), new Thickness(60, 0)) });
            portrait.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = ByIdiom(new Thickness(0, 20), new Thickness(0)) });

            var group = new VisualStateGroup();
            group.States.Add(landscape);
            group.States.Add(portrait);
            return group;
        }

        Image Indicator(string source, int column)
        {
            var image = new Image
            {
                Source = source,
                Style = Resource<Style>("ImageTextStyle")
            };
            Grid.SetRow(image, 0);
            Grid.SetColumn(image, column);
            return image;
        }

        ImageButton NavigationButton(string commandPath, LayoutOptions horizontalOptions, string glyph)
        {
            var button = new ImageButton
            {
                Style = Resource<Style>("ButtonNpsStyle"),
                HorizontalOptions = horizontalOptions,
                Source = new FontImageSource
                {
                    Glyph = glyph,
                    Size = 35,
                    Color = DarkBlue,
                    FontFamily = Resource<string>("IoniconsFontFamily")
                }
            };
            // Binds by path, so the command comes from whatever BindingContext the button
            // inherits.
            button.SetBinding(ImageButton.CommandProperty, commandPath);
            return button;
        }

        /// <summary>
        /// DataTrigger applies the setter while StarOption equals the option string and reverts
        /// when it differs; for example option "4" with IsVisible true shows an element built
        /// hidden only at four stars.
        /// </summary>
        static DataTrigger StarOptionTrigger(Type targetType, string option, BindableProperty property, object value)
        {
            var trigger = new DataTrigger(targetType)
            {
                Binding = new Binding("StarOption"),
                Value = option
            };
            trigger.Setters.Add(new Setter { Property = property, Value = value });
            return trigger;
        }

        T Resource<T>(string key)
        {
            // Page resources win over application resources with the same key.
            if (Resources.TryGetValue(key, out object value))
                return (T)value;
            // A missing key makes the indexer throw, and a value of another type fails the cast.
            return (T)Application.Current.Resources[key];
        }

        static T ByIdiom<T>(T phone, T tablet)
        {
            // Converting OnIdiom to T picks the phone or tablet value for the current device, so
            // the choice is fixed when each element is built.
            return new OnIdiom<T> { Phone = phone, Tablet = tablet };
        }

        static double ByPlatform(double iOS, double android)
        {
            if (Device.RuntimePlatform == Device.iOS)
                return iOS;
            if (Device.RuntimePlatform == Device.Android)
                return android;
            // Any platform other than iOS and Android gets 0.
            return default(double);
        }

        static ColumnDefinitionCollection Columns(string definitions)
        {
            // Parses the same syntax XAML accepts, e.g. "*,Auto,Auto,Auto,Auto,Auto,*" gives star
            // spacers around the five star columns, which centers them.
            return (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(definitions);
        }

        static RowDefinitionCollection Rows(string definitions)
        {
            // "40,10,Auto" yields fixed rows of 40 and 10 and an auto row; the store bar spans the
            // first two (50 units, matching its HeightRequest) above the options frame in row 2.
            return (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(definitions);
        }
    }
}
