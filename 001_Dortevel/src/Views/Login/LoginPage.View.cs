/*
 * Builds the login screen in code rather than markup. The constructor applies optional platform
 * styling, builds the control tree, then sets a LoginViewModel as binding context. Controls bind
 * by property or command name, so they resolve against that context. Static helpers fetch typed
 * app resources and shorten grid and binding setup.
 */
using Dortevel.Effects;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace Dortevel.Views.Login
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage ()
        {
            // When VibrantUI is null, the title and effect are skipped; safe area is still set
            // later in InitializeComponent.
            if(App.VibrantUI != null)
            {
                Title = App.VibrantUI.TitleString;
                var page = this;

                App.VibrantUI.MaterialEffect(page);

                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(page.On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            }                     

            InitializeComponent ();
            BindingContext = new ViewModels.Login.LoginViewModel();
        }  

        public void UpdateContent(bool terms)
        {
        }

        static T Resource<T>(string key)
        {
            // If the stored value has another type, the cast throws.
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// For example, Star(1), Star(4), Star(1) split a 300-wide grid into 50, 200 and 50.
        /// </summary>
        static ColumnDefinitionCollection Columns(params GridLength[] widths)
        {
            var columns = new ColumnDefinitionCollection();
            foreach (var width in widths)
                columns.Add(new ColumnDefinition { Width = width });
            return columns;
        }

        static RowDefinitionCollection AutoRows(int count)
        {
            var rows = new RowDefinitionCollection();
            for (int i = 0; i < count; i++)
                rows.Add(new RowDefinition { Height = GridLength.Auto });
            return rows;
        }

        static GridLength Star(double value)
        {
            return new GridLength(value, GridUnitType.Star);
        }

        static TapGestureRecognizer CommandTap(string path)
        {
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, path);
            return tap;
        }

        static Binding InverseBinding(string path)
        {
            // Depends on a "BoolInverse" converter in app resources, so a true flag such as
            // IsDoingLoginTask disables the control.
            return new Binding(path, converter: Resource<IValueConverter>("BoolInverse"));
        }

        /// <summary>
        /// Nests header, credentials and actions grids into rows 0–2 of one grid inside a
        /// ScrollView.
        /// </summary>
        private void InitializeComponent()
        {
            var linkColor = Color.FromHex("#0F71A4");
            var accentColor = Color.FromHex("#0071A4");

            BackgroundColor = Resource<Color>("LoginBackground");
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            Shell.SetFlyoutBehavior(this, FlyoutBehavior.Disabled);
            Shell.SetBackgroundColor(this, Resource<Color>("LoginBackground"));
            Shell.SetNavBarIsVisible(this, false);

            // Header: logo, walkthrough shortcut, welcome and message
            var logoGrid = new Grid
            {
                ColumnDefinitions = Columns(Star(1), Star(4), Star(1)),
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(logoGrid, 0);

            var logo = new Image
            {
                Margin = new Thickness(0, 20, 0, 0),
                Source = "logo_login",
                Aspect = Aspect.AspectFit,
                HeightRequest = 64.27,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(logo, 1);
            logoGrid.Children.Add(logo);

            var walkthroughFrame = new Frame
            {
                Margin = new Thickness(0, 15, 0, 0),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                HasShadow = false,
                BorderColor = Color.LightGray,
                WidthRequest = 36,
                HeightRequest = 36,
                CornerRadius = 18,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetColumn(walkthroughFrame, 2);
            walkthroughFrame.GestureRecognizers.Add(CommandTap("OnWalkthroughCommand"));
            walkthroughFrame.Content = new Image
            {
                Margin = new Thickness(0, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Source = "walkthrough_enter"
            };
            logoGrid.Children.Add(walkthroughFrame);

            var welcomeGrid = new Grid
            {
                ColumnDefinitions = Columns(Star(1), GridLength.Auto, Star(1)),
                Margin = new Thickness(0, 25.39, 0, 11.4),
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(welcomeGrid, 1);

            var welcomeBackground = new Image
            {
                Source = "imagebutton",
                Aspect = Aspect.AspectFill,
                HeightRequest = 27.89,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(welcomeBackground, 1);
            welcomeGrid.Children.Add(welcomeBackground);

            var welcomeLabel = new Label
            {
                Text = "BIENVENIDO",
                Margin = new Thickness(0),
                Padding = new Thickness(25, 0),
                FontSize = 18,
                FontAttributes = FontAttributes.None,
                TextColor = Resource<Color>("NavigationBarColor"),
                FontFamily = Resource<string>("SuperclarendonBoldFontFamily"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(welcomeLabel, 1);
            welcomeGrid.Children.Add(welcomeLabel);

            var messageGrid = new Grid
            {
                RowDefinitions = AutoRows(3),
                Margin = new Thickness(0, 0, 0, 7),
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(messageGrid, 2);

            var messageTop = new Image
            {
                Source = "message_top",
                HeightRequest = 1.36,
                Aspect = Aspect.AspectFill,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(messageTop, 0);
            messageGrid.Children.Add(messageTop);

            var messageLabel = new Label
            {
                Margin = new Thickness(0, 4, 0, 4),
                Text = "INGRESA PARA ACUMULAR PUNTOS",
                FontSize = 15,
                FontAttributes = FontAttributes.None,
                CharacterSpacing = 3,
                TextColor = Resource<Color>("LoginTextColorSecondary"),
                FontFamily = Resource<string>("ClearfaceGothicLTMediumFontFamily"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(messageLabel, 1);
            messageGrid.Children.Add(messageLabel);

            var messageBottom = new Image
            {
                Source = "message_bottom",
                Aspect = Aspect.AspectFill,
                BackgroundColor = Color.Transparent,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(messageBottom, 2);
            messageGrid.Children.Add(messageBottom);

            var headerGrid = new Grid
            {
                RowDefinitions = AutoRows(3),
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(headerGrid, 0);
            headerGrid.Children.Add(logoGrid);
            headerGrid.Children.Add(welcomeGrid);
            headerGrid.Children.Add(messageGrid);

            // Credentials
            var emailGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                HeightRequest = 30,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(emailGrid, 0);

            var emailEntry = new Entry
            {
                Margin = new Thickness(0, 8),
                BackgroundColor = Color.Transparent,
                FontSize = 12,
                FontAttributes = FontAttributes.None,
                CharacterSpacing = 2.4,
                TextColor = Resource<Color>("LoginTextColorSecondary"),
                FontFamily = Resource<string>("ClearfaceGothicLTMediumFontFamily"),
                Keyboard = Keyboard.Email,
                ReturnType = ReturnType.Next,
                MaxLength = 100,
                Placeholder = "CORREO ELECTRÓNICO",
                PlaceholderColor = Resource<Color>("LoginTextColorSecondary"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            emailEntry.SetBinding(Entry.TextProperty, "Email");
            emailEntry.Effects.Add(new BorderlessEntryEffect());
            emailGrid.Children.Add(emailEntry);

            var emailUnderline = new BoxView
            {
                HeightRequest = 2,
                BackgroundColor = Resource<Color>("LoginTextColorSecondary"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End
            };
            emailGrid.Children.Add(emailUnderline);

            var passwordGrid = new Grid
            {
                RowDefinitions = AutoRows(2),
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(passwordGrid, 1);

            var passwordEntry = new Entry
            {
                Margin = new Thickness(0, 8),
                TextColor = Resource<Color>("LoginTextColorSecondary"),
                FontSize = 12,
                FontAttributes = FontAttributes.None,
                CharacterSpacing = 2.4,
                FontFamily = Resource<string>("ClearfaceGothicLTMediumFontFamily"),
                Keyboard = Keyboard.Plain,
                ReturnType = ReturnType.Done,
                Placeholder = "CONTRASEÑA",
                PlaceholderColor = Resource<Color>("LoginTextColorSecondary"),
                BackgroundColor = Color.Transparent,
                MaxLength = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(passwordEntry, 0);
            passwordEntry.SetBinding(Entry.TextProperty, "Password");
            passwordEntry.SetBinding(Entry.IsPasswordProperty, InverseBinding("ShowPassword"));
            passwordEntry.SetBinding(Entry.ReturnCommandProperty, "OnLoginCommand");
            passwordEntry.Effects.Add(new BorderlessEntryEffect());
            passwordGrid.Children.Add(passwordEntry);

            var passwordUnderline = new BoxView
            {
                HeightRequest = 2,
                Color = Resource<Color>("LoginTextColorSecondary"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(passwordUnderline, 0);
            passwordGrid.Children.Add(passwordUnderline);

            var showPasswordGrid = new Grid
            {
                ColumnDefinitions = Columns(Star(1), GridLength.Auto),
                Margin = new Thickness(0),
                Padding = new Thickness(0, 5),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(showPasswordGrid, 1);
            showPasswordGrid.GestureRecognizers.Add(CommandTap("OnShowPasswordCommand"));

            var showPasswordLabel = new Label
            {
                Margin = new Thickness(5, 0),
                Text = "MOSTRAR CONTRASEÑA",
                FontSize = 8.21,
                FontAttributes = FontAttributes.None,
                CharacterSpacing = 1.64,
                TextColor = Color.White,
                FontFamily = Resource<string>("ClearfaceGothicLTMediumFontFamily"),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(showPasswordLabel, 0);
            showPasswordGrid.Children.Add(showPasswordLabel);

            var showPasswordCheck = new Image
            {
                HeightRequest = 20,
                WidthRequest = 20,
                Aspect = Aspect.AspectFit,
                Source = "unselected",
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Clip = new Xamarin.Forms.Shapes.EllipseGeometry
                {
                    Center = new Point(10, 10),
                    RadiusX = 10,
                    RadiusY = 10
                }
            };
            Grid.SetColumn(showPasswordCheck, 1);
            var selectedTrigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("ShowPassword"),
                Value = "True"
            };
            selectedTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("selected") });
            showPasswordCheck.Triggers.Add(selectedTrigger);
            showPasswordGrid.Children.Add(showPasswordCheck);

            passwordGrid.Children.Add(showPasswordGrid);

            var credentialsGrid = new Grid
            {
                RowDefinitions = AutoRows(2),
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowSpacing = 20,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(credentialsGrid, 1);
            credentialsGrid.Children.Add(emailGrid);
            credentialsGrid.Children.Add(passwordGrid);

            // Actions
            var loginButton = new Button
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Text = "INICIA SESIÓN",
                FontSize = 20,
                TextColor = Color.White,
                FontFamily = Resource<string>("VinylOTRegularFontFamily"),
                BackgroundColor = Resource<Color>("NavigationBarColor"),
                BorderWidth = 0,
                HeightRequest = 44,
                CornerRadius = 22,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(loginButton, 0);
            loginButton.SetBinding(VisualElement.IsEnabledProperty, InverseBinding("IsDoingLoginTask"));
            loginButton.SetBinding(Button.CommandProperty, "OnLoginCommand");

            var forgotPasswordButton = new Button
            {
                Margin = new Thickness(0, 7.1, 0, 0),
                Padding = new Thickness(0),
                Text = "¿OLVIDASTE TU CONTRASEÑA?",
                FontSize = 10,
                CharacterSpacing = 2,
                TextColor = Resource<Color>("LoginTextColorSecondary"),
                FontFamily = Resource<string>("ClearfaceGothicLTMediumFontFamily"),
                BackgroundColor = Color.Transparent,
                BorderWidth = 0,
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(forgotPasswordButton, 1);
            forgotPasswordButton.SetBinding(Button.CommandProperty, "OnRecoverPasswordCommand");

            var loginWithLabel = new Label
            {
                Margin = new Thickness(0, 12.24, 0, 0),
                Padding = new Thickness(0),
                Text = "INICIA SESIÓN CON",
                TextColor = linkColor,
                FontSize = 16,
                FontFamily = Resource<string>("VinylOTRegularFontFamily"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(loginWithLabel, 2);

            var socialGrid = new Grid
            {
                Margin = new Thickness(0, 1, 0, 0),
                Padding = new Thickness(0),
                RowSpacing = 2.88,
                ColumnSpacing = 35,
                ColumnDefinitions = Columns(GridLength.Auto, GridLength.Auto),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(socialGrid, 3);
            var appleUnavailableTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("IsAppleSigninAvailable"),
                Value = "False"
            };
            appleUnavailableTrigger.Setters.Add(new Setter
            {
                Property = Grid.ColumnDefinitionsProperty,
                Value = Columns(GridLength.Auto, GridLength.Auto)
            });
            socialGrid.Triggers.Add(appleUnavailableTrigger);

            var facebookStack = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 2.88,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(facebookStack, 0);
            facebookStack.SetBinding(VisualElement.IsEnabledProperty, InverseBinding("IsDoingFacebookTask"));
            facebookStack.GestureRecognizers.Add(CommandTap("OnLoginFacebookCommand"));
            facebookStack.Children.Add(new CachedImage
            {
                Source = "facebook_icon",
                WidthRequest = 12.42,
                HeightRequest = 23.95,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            });
            facebookStack.Children.Add(new Label
            {
                Text = "FACEBOOK",
                TextColor = linkColor,
                FontSize = 11,
                FontFamily = Resource<string>("VinylOTRegularFontFamily"),
                HorizontalOptions = LayoutOptions.Center
            });
            socialGrid.Children.Add(facebookStack);

            var googleStack = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 2.88,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(googleStack, 1);
            googleStack.SetBinding(VisualElement.IsEnabledProperty, InverseBinding("IsDoingGoogleTask"));
            googleStack.GestureRecognizers.Add(CommandTap("OnLoginGoogleCommand"));
            googleStack.Children.Add(new CachedImage
            {
                Source = "google_icon",
                WidthRequest = 23.95,
                HeightRequest = 23.95,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            });
            googleStack.Children.Add(new Label
            {
                Text = "GOOGLE",
                TextColor = linkColor,
                FontSize = 11,
                FontFamily = Resource<string>("VinylOTRegularFontFamily"),
                HorizontalOptions = LayoutOptions.Center
            });
            socialGrid.Children.Add(googleStack);

            var createAccountFrame = new Frame
            {
                Margin = new Thickness(0, 13.62, 0, 0),
                Padding = new Thickness(0),
                HasShadow = false,
                HeightRequest = 44,
                CornerRadius = 22,
                BackgroundColor = Color.FromHex("#1D3665"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(createAccountFrame, 4);
            createAccountFrame.GestureRecognizers.Add(CommandTap("OnCreateAccountCommand"));

            var createAccountGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 10,
                ColumnDefinitions = Columns(GridLength.Auto, GridLength.Auto),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var createAccountLabel = new Label
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Text = "CREA TU CUENTA",
                FontSize = 20,
                TextColor = Color.White,
                FontFamily = Resource<string>("VinylOTRegularFontFamily"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(createAccountLabel, 0);
            createAccountGrid.Children.Add(createAccountLabel);
            var mailIcon = new Image
            {
                WidthRequest = 16.35,
                HeightRequest = 11.24,
                Source = "mail_icon",
                Margin = new Thickness(0),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(mailIcon, 1);
            createAccountGrid.Children.Add(mailIcon);
            createAccountFrame.Content = createAccountGrid;

            var appleFrame = new Frame
            {
                Margin = new Thickness(0, 13.62, 0, 0),
                Padding = new Thickness(0),
                HasShadow = false,
                HeightRequest = 44,
                CornerRadius = 22,
                BackgroundColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(appleFrame, 5);
            appleFrame.SetBinding(VisualElement.IsEnabledProperty, InverseBinding("IsDoingAppleTask"));
            appleFrame.SetBinding(VisualElement.IsVisibleProperty, "IsAppleSigninAvailable");
            appleFrame.GestureRecognizers.Add(CommandTap("OnLoginAppleCommand"));

            var appleGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 10,
                ColumnDefinitions = Columns(GridLength.Auto, GridLength.Auto),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var appleIcon = new SvgCachedImage
            {
                Source = "icon_apple.svg",
                WidthRequest = 20.46,
                HeightRequest = 23.95,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(appleIcon, 0);
            appleGrid.Children.Add(appleIcon);
            var appleLabel = new Label
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Text = "Iniciar sesión con Apple",
                FontSize = 20,
                TextColor = Color.White,
                FontFamily = Resource<string>("VinylOTRegularFontFamily"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(appleLabel, 1);
            appleGrid.Children.Add(appleLabel);
            appleFrame.Content = appleGrid;

            var recoverAccountButton = new Button
            {
                Margin = new Thickness(0, 17.44, 0, 0),
                Padding = new Thickness(0),
                Text = "RECUPERA TU CUENTA",
                FontSize = 20,
                TextColor = Color.White,
                FontFamily = Resource<string>("VinylOTRegularFontFamily"),
                BackgroundColor = accentColor,
                BorderWidth = 0,
                HeightRequest = 44,
                CornerRadius = 22,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(recoverAccountButton, 6);
            recoverAccountButton.SetBinding(Button.CommandProperty, "OnRecoverAccountCommand");

            var guestButton = new Button
            {
                Margin = new Thickness(0, 7, 0, 0),
                Padding = new Thickness(0),
                Text = "ENTRA COMO INVITADO",
                FontSize = 10,
                CharacterSpacing = 2,
                TextColor = accentColor,
                FontFamily = Resource<string>("ClearfaceGothicLTMediumFontFamily"),
                BackgroundColor = Color.Transparent,
                BorderWidth = 0,
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(guestButton, 7);
            guestButton.SetBinding(Button.CommandProperty, "OnGuestLoginCommand");

            var actionsGrid = new Grid
            {
                RowDefinitions = AutoRows(7),
                Margin = new Thickness(0, 10, 0, 30),
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(actionsGrid, 2);
            actionsGrid.Children.Add(loginButton);
            actionsGrid.Children.Add(forgotPasswordButton);
            actionsGrid.Children.Add(loginWithLabel);
            actionsGrid.Children.Add(socialGrid);
            actionsGrid.Children.Add(createAccountFrame);
            actionsGrid.Children.Add(appleFrame);
            actionsGrid.Children.Add(recoverAccountButton);
            actionsGrid.Children.Add(guestButton);

            var mainGrid = new Grid
            {
                RowDefinitions = AutoRows(3),
                Margin = new Thickness(0),
                Padding = new Thickness(30, 0),
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            mainGrid.Children.Add(headerGrid);
            mainGrid.Children.Add(credentialsGrid);
            mainGrid.Children.Add(actionsGrid);

            Content = new ScrollView
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = mainGrid
            };
        }
    }
}
