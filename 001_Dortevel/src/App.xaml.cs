/*
 * Acts as the application root: it picks the first page from stored session flags, starts crash
 * reporting and the payment SDK, and moves the user between login, guest and member shells. The
 * constructor sets a placeholder page and then calls StartApp, which swaps in the real shell and
 * routes to home or login. OnStart and OnResume start background checks for app version,
 * membership and surveys, and each check uses a static busy flag so overlapping calls return
 * early. Push notifications come in through ShowMessage or TapOnNotification and are turned into
 * shell route changes, alerts and badge updates. LogIn, LogInAsGuest and StartSettings share the
 * AppMobileSettings flags and the session token, so StartApp's routing depends on the order in
 * which those are written.
 */
namespace Dortevel
{
    using Dortevel.Enums;
    using Dortevel.Helpers;
    using Dortevel.Interfaces;
    using Dortevel.Model;
    using Dortevel.Model.Api;
    using Dortevel.Resx;
    using Dortevel.Services;
    using Dortevel.Views;
    using Dortevel.Views.Login;
    using Dortevel.Views.Poll;
    using LanbeLia.Models;
    using LanbeLia.Services;
    using Microsoft.AppCenter;
    using Microsoft.AppCenter.Crashes;
    using Openpay.Xamarin;
    using Rg.Plugins.Popup.Extensions;
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using SessionManager = LanbeLia.Services.SessionManager;
    using ErrorResponse = LanbeLia.Models.ErrorResponse;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Static handle to the running application, so static helpers and platform code can reach
        /// its instance members such as NavigateTo.
        /// </summary>
        public static App CurrentApp { get; private set; }

        /// <summary>
        /// Navigation stack used for popup pages; LoadPoll and ClosePoll push and remove through
        /// it, so it must be assigned before either is called.
        /// </summary>
        public static INavigation AppNavigation { get; internal set; }
        public static INavigation AppNavigationLogin { get; set; }

        /// <summary>
        /// Holds the poll popup that LoadPoll shows, so ClosePoll can remove that same instance
        /// later.
        /// </summary>
        public static Rg.Plugins.Popup.Pages.PopupPage PollPage { get; set; }

        public const string DELETE_NOTIFICATION_WITH_ID = "DELETE_NOTIFICATION_WITH_ID";

        /// <summary>
        /// Screen width in device-independent units, written in OnStart; for example 1080 px at
        /// density 3.0 gives 360.
        /// </summary>
        public static double WidthScreen { get; set; }

        /// <summary>
        /// Image height derived from WidthScreen in OnStart as 44% of the width, for example 360
        /// gives 158.4.
        /// </summary>
        public static double HeightImage { get; set; }

        public static int StatusBarHeight { get; set; }

        public static int NavBarHeight { get; set; }

        /// <summary>
        /// Recomputed on every read from the live display info, so unlike WidthScreen it follows
        /// rotation changes.
        /// </summary>
        public static double ScreenWidth => DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;

        public static double ScreenHeight => DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
        /// <summary>
        /// Chooses which merchant credentials OnStart passes to the payment SDK; OnStart sets it to
        /// false right before it is read, so the production branch is the one taken.
        /// </summary>
        public static bool OpenPaySandBox { get; set; }

        /// <summary>
        /// Shows a temporary page straight away, then StartApp replaces it and navigates; StartApp
        /// is not awaited, so the constructor returns before routing finishes.
        /// </summary>
        public App()
        {
            // Turns on the experimental Shapes flag for views that draw shapes.
            Device.SetFlags(new string[] { "Shapes_Experimental" });
            InitializeComponent();
            // Makes the localized string table available to XAML under this key.
            Resources["DefaultStringResources"] = new AppResources();
            // Fixes resource lookups to Mexican Spanish whatever the device language is.
            AppResources.Culture = new CultureInfo("es-MX");

            // Guests get their own shell straight away; other users wait on the loading page until
            // StartApp builds the member shell.
            if (AppMobileSettings.IsGuestUser)
                MainPage = new AppShellGuest();
            else
                MainPage = new LoadingPage();

            // White navigation bar text is set on whichever page was chosen above.
            MainPage.SetValue(NavigationPage.BarTextColorProperty, Color.White);

            // Keeps IsInternetAvailable current while the app runs; OnResume reads the network
            // state again when the app comes back.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            StartApp();
        }

        /// <summary>
        /// Returns a new login page on each call, with no shared instance.
        /// </summary>
        public static Page GetMainPage()
        {
            return new LoginPage();
        }     

        /// <summary>
        /// Async void lifecycle override: the platform does not wait for the awaits below, so the
        /// first screen may already be visible while the payment SDK and survey check are still
        /// running.
        /// </summary>
        protected override async void OnStart()
        {
            base.OnStart();

            // Starts the AppCenter SDK with the Crashes module, so crash reports are collected
            // from this point on.
            AppCenter.Start("android={Your Android App secret here};" +
            "ios={Your iOS App secret here};" +
                  "uwp={Your UWP App secret here};" +
                  "macos={Your macOS App secret here};",
                  typeof(Crashes));

            App.WidthScreen = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
            HeightImage = WidthScreen * 0.44f;
            // Stores an expiration one minute in the past in round-trip format, so any expiry
            // check against the current time treats the saved token as already expired until a
            // login writes a new one.
            SessionManager.Instance.SetTokenExpirationTime(DateTime.Now.AddMinutes(-1).ToString("O"));

            OpenPaySandBox = false;
            // Payment setup is skipped on platforms where the SDK reports no support, and in that
            // case no device session id is stored.
            if (CrossOpenpay.IsSupported)
            {
                if (OpenPaySandBox)
                    CrossOpenpay.Current.Initialize("{Your sandbox merchant id here}", "{Your sandbox public key here}", false);
                else
                    CrossOpenpay.Current.Initialize("{Your production merchant id here}", "{Your production public key here}", true);

                // The device session id is saved in settings so later payment calls can send it
                // with the request.
                var deviceSessionId = await CrossOpenpay.Current.CreateDeviceSessionId();
                AppMobileSettings.OpenPayDeviceSessionId = deviceSessionId;
            }

            // Runs the survey check on a thread pool thread and waits for it to finish.
            await Task.Run(() => {return CheckNPS(); });
        }

        /// <summary>
        /// Each check is started without being awaited, so they run at the same time; the busy
        /// flags inside GetVersionAsync and the others stop a second resume from starting duplicate
        /// requests while one is still running.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // Reads the network state again on resume in case a change event was missed.
            IsInternetAvailable = Connectivity.NetworkAccess == NetworkAccess.Internet;
            Task.Run(() => { return GetVersionAsync(); });
            Task.Run(() => { return CheckMembershipStatus(); });
            Task.Run(() => { return CheckShowMembership(); });
            Task.Run(() => { return CheckNPS(); });

        }
        private void MyImplementation(PermissionStatus status)
        {
        }

        /// <summary>
        /// Entry point for incoming push messages; displayalert is set to true before the test, so
        /// calls from here go through ReceiveNotificationOnForeground.
        /// </summary>
        public static void ShowMessage(PushNotificationCategory pushNotificationCategory, string ID, string title, string message, string iconnumber = "", string extra = "", bool displayalert = false)
        {
            displayalert = true; //Muestra el mensaje de la notificacion
            if (displayalert)
            {
                ReceiveNotificationOnForeground(pushNotificationCategory, ID, title, message, iconnumber, extra);
            }
            else
            {
                TapOnNotification(pushNotificationCategory, ID, title, message, iconnumber, extra);
            }
        }

        /// <summary>
        /// Handles a notification the user opened: each category goes to its shell route, shows the
        /// title and message as an alert only when both are non-empty, and then removes the
        /// notification from the notification center with DeletNotification. Async void, so callers
        /// cannot await the navigation.
        /// </summary>
        public static async void TapOnNotification(PushNotificationCategory pushNotificationCategory, string ID, string title, string message, string iconnumber, string extra, bool fromAppStart = false)
        {
            switch (pushNotificationCategory)
            {
                // MyLevel updates the stored badge count from iconnumber before navigating; this
                // branch does not call DeletNotification.
                case PushNotificationCategory.MyLevel:   
                    {
                        UpdateIconBadgeValue(iconnumber);
                        await Shell.Current.GoToAsync("//midortevel");
                        if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, "Ok");
                        }
                    }
                    break;
                case PushNotificationCategory.Stores:
                    {
                        await Shell.Current.GoToAsync("//stores");

                        if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, "Ok");
                        }

                        DeletNotification(ID);
                    }
                    break;
                // The terraces flag is set before navigating, so it is already set when the stores
                // route loads.
                case PushNotificationCategory.StoresTerrazas:
                    {
                        AppMobileSettings.IsStoresTerrazas = true;
                        await Shell.Current.GoToAsync("//stores");

                        if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, "Ok");
                        }

                        DeletNotification(ID);
                    }
                    break;
                case PushNotificationCategory.MyOfferts:
                    {
                        await Shell.Current.GoToAsync("//promotions");

                        if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, "Ok");
                        }

                        DeletNotification(ID);
                    }
                    break;
                case PushNotificationCategory.MyBuys:
                    {
                        await Shell.Current.GoToAsync("//shopping");
                        if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, "Ok");
                        }

                        DeletNotification(ID);
                    }
                    break;
                // NewLevel shows the level popup instead of an alert, so title and message are not
                // used here.
                case PushNotificationCategory.NewLevel:
                    {
                        await Shell.Current.GoToAsync("//home");
                        ShowNewLevelPopPup();
                        DeletNotification(ID);
                    }
                    break;
                case PushNotificationCategory.Membership:
                    {
                        // The cast gives null when the guest shell is active, and then the
                        // membership view is skipped while the alert and delete still run.
                        AppShell appShell = Shell.Current as AppShell;
                        appShell?.Membership(true);
                        if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, "Ok");
                        }

                        DeletNotification(ID);
                    }
                    break;
                // NPS survey notification: on a cold start (fromAppStart) it only stores two flags
                // so the survey can be shown after startup routing; otherwise it shows the alert
                // and runs CheckNPS at once. Errors in this branch are caught and ignored.
                case PushNotificationCategory.NPS:
                    {
                        try
                        {
                            // Home is only opened for signed-in users; guests stay on their
                            // current page.
                            if (AppMobileSettings.IsLogin)
                            {
                                await Shell.Current.GoToAsync("//home", false);
                            }

                            if (fromAppStart)
                            {
                                AppSettings.SetBoleanProperty("NavigatetoPush", true);
                                AppSettings.SetBoleanProperty("NavigatetoPushNPS", true);
                            }
                            else if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, "Ok");
                                await CheckNPS();
                            }

                            DeletNotification(ID);
                        }
                        catch
                        {

                        }
                    }
                    break;
                default:

                    await Shell.Current.GoToAsync("//home");
                    if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, "Ok");
                    }

                    DeletNotification(ID);
                    break;
            }
        }

        /// <summary>
        /// Removes the notification with this ID from the system notification center through the
        /// platform push service.
        /// </summary>
        public static void DeletNotification(string ID)
        {
            DependencyService.Get<IPushNotificationService>().DeleteNotificationFromNotificationCenter(ID);
        }

        /// <summary>
        /// Handles a notification that arrives while the app is in the foreground. Messages with an
        /// empty body are dropped before anything else runs. The work is posted to the main thread
        /// because it navigates and shows alerts; the caller returns before it runs.
        /// </summary>
        public static void ReceiveNotificationOnForeground(PushNotificationCategory pushNotificationCategory, string ID, string title, string message, string iconnumber, string extra)
        {
            if (string.IsNullOrEmpty(message))
                return;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {             
                // Resets the stored "PushRecive" flag each time a foreground notification is
                // handled.
                AppSettings.SetBoleanProperty("PushRecive", false);
                // Unlike the tap path, every foreground category updates the badge and also pushes
                // the count to the navigation bar.
                UpdateIconBadgeValue(iconnumber, true);
                switch (pushNotificationCategory)
                {
                    case PushNotificationCategory.MyLevel:
                        {
                            await Shell.Current.GoToAsync("//midortevel");

                            if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, "Ok");
                            }

                            DeletNotification(ID);
                        }
                        break;
                    case PushNotificationCategory.Stores:
                        {
                            await Shell.Current.GoToAsync("//stores");

                            if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, "Ok");
                            }

                            DeletNotification(ID);
                        }
                        break;
                    case PushNotificationCategory.StoresTerrazas:
                        {
                            AppMobileSettings.IsStoresTerrazas = true;
                            await Shell.Current.GoToAsync("//stores");

                            if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, "Ok");
                            }

                            DeletNotification(ID);
                        }
                        break;
                    case PushNotificationCategory.MyOfferts:
                        {
                            await Shell.Current.GoToAsync("//promotions");

                            if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, "Ok");
                            }

                            DeletNotification(ID);
                        }
                        break;
                    case PushNotificationCategory.MyBuys:
                        {
                            await Shell.Current.GoToAsync("//shopping");
                            if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, "Ok");
                            }

                            DeletNotification(ID);
                        }
                        break;
                    case PushNotificationCategory.NewLevel:
                        {
                            await Shell.Current.GoToAsync("//home");
                            ShowNewLevelPopPup();
                            DeletNotification(ID);
                        }
                        break;
                    // In the foreground the deferral flags are set every time, not only on app
                    // start, and CheckNPS then runs right after the alert when title and message
                    // are both present.
                    case PushNotificationCategory.NPS:
                        {
                            try
                            {
                                if (AppMobileSettings.IsLogin)
                                {
                                    await Shell.Current.GoToAsync("//home", false);
                                }

                                AppSettings.SetBoleanProperty("NavigatetoPush", true);
                                AppSettings.SetBoleanProperty("NavigatetoPushNPS", true);

                                if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                                {
                                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, "Ok");
                                    await CheckNPS();
                                }

                                DeletNotification(ID);
                            }
                            catch
                            {

                            }
                        }
                        break;
                    default:
                        // Navigation failure is only logged, so the alert and notification removal
                        // below still happen.
                        try
                        {
                            await Shell.Current.GoToAsync("//home");
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                        }

                        if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, "Ok");
                        }

                        DeletNotification(ID);
                        break;
                }

            });
        }

        /// <summary>
        /// Stores the badge count and, when asked, shows it on the navigation bar. Negative values
        /// are ignored, and zero is stored. Errors are logged and not thrown.
        /// </summary>
        public static void UpdateIconBadgeValue(int iconnumber, bool changeOnNavigationBar = false)
        {
            try
            {
                
                if (iconnumber >= 0)
                {
                    AppSettings.SetIntegerProperty("IconNotificationBadge", iconnumber);
                    if (changeOnNavigationBar)
                    {
                        NavigationPageHelper.Instance.SetBadgeValue(iconnumber);
                    }
                }
               
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Parses the text form first; a null, empty or non-numeric value leaves the badge
        /// unchanged, "3" stores 3, and "-1" parses but is then ignored by the int overload.
        /// </summary>
        public static void UpdateIconBadgeValue(string iconnumber, bool changeOnNavigationBar = false)
        {
            if (Int32.TryParse(iconnumber, out int iconValue))
            {
                UpdateIconBadgeValue(iconValue, changeOnNavigationBar);
            }
        }

        /// <summary>
        /// Picks a destination by substring match in a fixed order: a password-recovery link opens
        /// its page even when signed out, while home and stores open only for signed-in users. A
        /// URL that contains both "home" and "stores" goes home. Any other URL does nothing.
        /// </summary>
        public async void NavigateTo(string url)
        {
            if(url.IndexOf("recoverpassword") >= 0)
            {
                await Shell.Current.Navigation.PushAsync(new CodeChangePasswordPage(), true);
            }
            else if (url.IndexOf("home") >= 0 && AppMobileSettings.IsLogin)
            {
                await Shell.Current.GoToAsync("//home", true);
            }
            else if (url.IndexOf("stores") >= 0 && AppMobileSettings.IsLogin)
            {
                await Shell.Current.GoToAsync("//stores", true);
            }
        }

        /// <summary>
        /// Compares the store version from the server with the installed version name. When the
        /// store version is higher, it signs the user out, goes to login, shows an alert and opens
        /// the store page for the current platform. It returns false on every path. A version
        /// string that Version cannot parse throws, the error is logged, and the busy flag is
        /// cleared.
        /// </summary>
        public static async Task<bool> GetVersionAsync()
        {
            // Busy flag: a call made while one is already running returns at once instead of
            // sending a second request.
            if (LoadingVerison)
                return false;
            LoadingVerison = true;
            try
            {
                var versionResponse = await SessionManager.Instance.GetVerionApp();
                if (versionResponse.IsSuccess)
                {
                    string storeVersion = Xamarin.Forms.Device.RuntimePlatform == Device.Android ?
                        versionResponse.SuccessResponse.Android :
                        versionResponse.SuccessResponse.Ios;
                    var tText = DependencyService.Get<IManagerAppVersion>().GetBuildNumber();
                    string appVersion = DependencyService.Get<IManagerAppVersion>().AppVersionName();
                    // Version compares numbers part by part, so "2.10.0" is newer than "2.9.5",
                    // which a plain text comparison would get wrong.
                    var doneVersion = new Version(storeVersion);
                    var currentVersion = new Version(appVersion);
                    if (doneVersion.CompareTo(currentVersion) > 0)
                    {
                        // Signed-in users are logged out before the alert. The alert itself is
                        // shown to everyone on an older version.
                        if (AppMobileSettings.IsLogin)
                        {
                            StartSettings();
                            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () =>
                            {
                                await Shell.Current.GoToAsync("//login");
                            });
                        }
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Dortevel", "Existe una versión más nueva de Dortevel en la tienda.", "Descargar");
                            var whereTogo = Xamarin.Forms.Device.RuntimePlatform == Device.Android ? 
                            "https://play.google.com/store/apps/details?id=com.example.loyaltyapp" : "https://apps.apple.com/us/app/example-loyalty-app/id0000000000";
                            DependencyService.Get<IUserTools>().OpenLink(whereTogo);
                        });
                    }
                    // The flag is cleared on every path that returns, including a failed response,
                    // which falls through to the end.
                    LoadingVerison = false;
                    return false;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            LoadingVerison = false;
            return false;
        }

        /// <summary>
        /// Asks the server whether to show the rating questionnaire, and returns the response only
        /// when the status is 200 and the questionnaire flag is set. If the first successful reply
        /// says no, it waits half a second and asks once more; if the first call fails, there is no
        /// retry.
        /// </summary>
        public static async Task<(bool,AppRateResponse)> CheckAppRate()
        {
            if (LoadingAppRate)
                return (false,null);
            LoadingAppRate = true;
            try
            {
                string iduser = AppSettings.GetProperty("IdUser");
                var (isSuccess, pollresponse, errorResponse) = await Dortevel.Services.SessionManager.Instance.GetAppRate(iduser);
                if (isSuccess)
                {
                    if (pollresponse.Status == 200 && pollresponse.Data.MuestraCuestionario)
                    {
                        LoadingAppRate = false;
                        return (true, pollresponse);
                    }
                    else
                    {
                        // A second request after a short delay; its result is final, with no
                        // further retries.
                        await Task.Delay(TimeSpan.FromSeconds(0.5));
                        (isSuccess, pollresponse, errorResponse) = await Dortevel.Services.SessionManager.Instance.GetAppRate(iduser);
                        if (isSuccess)
                        {
                            if (pollresponse.Status == 200 && pollresponse.Data.MuestraCuestionario)
                            {
                                LoadingAppRate = false;
                                return (true, pollresponse);
                            }
                            else
                            {
                                LoadingAppRate = false;
                                return (false, null);
                            }                            
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            LoadingAppRate = false;
            return (false, null);
        }

        /// <summary>
        /// Returns true only when a birthday is already saved locally; every server-based path
        /// returns false. When the profile has no birthday, the user is told and a form is opened
        /// on the main thread, and the method returns without waiting for it.
        /// </summary>
        public static async Task<bool> CheckIfUserHasBithDate()
        {
            var value = AppSettings.GetProperty("UserBirthDay");
            if (!string.IsNullOrEmpty(value))
                return true;

            if (LoadingBithDate)
                return false;
            LoadingBithDate = true;
            try
            {
                string idUser = AppSettings.GetProperty("IdUser");
                var (isSuccess, profileResponse, errorResponse) = await Dortevel.Services.SessionManager.Instance.GetProfile(idUser);
                if (isSuccess)
                {
                    // Only the first profile in the response is checked; an empty list throws and
                    // is caught below, which clears the busy flag.
                    if (string.IsNullOrEmpty(profileResponse[0].BirthDay))
                    {
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Dortevel", "Es necesario que registre su fecha de cumpleaños.", "Ok");
                            if (string.IsNullOrEmpty(AppSettings.GetProperty("FacebookUserId")))
                            {
                                AppSettings.SetProperty("FacebookUserId", "IdUser");
                            }
                            await NavigationPageHelper.Instance.PushModalAsync(new SaveEmailPage(string.Empty, string.Empty, string.Empty, false), true, true);
                        });
                    }
                    else
                    {
                        LoadingBithDate = false;
                        return false;
                    } 
                }
            }
            catch (Exception e)
            {

            }

            LoadingBithDate = false;
            return false;
        }

        /// <summary>
        /// Keeps the new popup in PollPage before pushing it, so ClosePoll can later remove this
        /// exact instance.
        /// </summary>
        public static async void LoadPoll()
        {
            PollPage = new PollDetailsPage(null);
            await AppNavigation.PushPopupAsync(PollPage, true);            
        }

        /// <summary>
        /// Removal runs on the main thread and only when a poll has been shown.
        /// </summary>
        public static async void ClosePoll()
        {
            if (PollPage != null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await AppNavigation.RemovePopupPageAsync(PollPage, true);
                });                
            }
        }

        void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            IsInternetAvailable = e.NetworkAccess == NetworkAccess.Internet;
        }

        /// <summary>
        /// After a successful password login, stores the user id, card number and token, and sets
        /// the token to expire one day from now in round-trip format. A null or failed response
        /// changes nothing.
        /// </summary>
        public static void SaveLoginInfo(Response<LoginResponse, ErrorResponse> loginResponse)
        {
            if (loginResponse?.IsSuccess == true)
            {
                AppMobileSettings.UserId = loginResponse.SuccessResponse?.Id;
                AppMobileSettings.VirtualCardNumber = loginResponse.SuccessResponse?.Tarjeta;
                SessionManager.Instance.SetTokenValue(loginResponse.SuccessResponse?.Token);
                SessionManager.Instance.SetTokenExpirationTime(DateTime.Now.AddDays(1).ToString("O"));
                try
                {
                    // Device token registration is started without waiting, so login goes on while
                    // the request runs, and it is skipped when no push token has been received
                    // yet.
                    Task.Run(async () =>
                    {
                        if (!string.IsNullOrWhiteSpace(AppMobileSettings.DeviceToken))
                        {
                            await SessionManager.Instance.SetDeciveToken(AppMobileSettings.UserId, AppMobileSettings.DeviceToken);
                        }
                    });
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// Same as the password version, but also saves the signed-in user's email from the
        /// Firebase auth manager, which StartApp later requires for a member session.
        /// </summary>
        public static void SaveLoginInfo(Response<LoginOAuthResponse, ErrorResponse> loginResponse)
        {
            if (loginResponse?.IsSuccess == true)
            {
                AppMobileSettings.UserEmail = AuthFirebaseManager.Instance.CurrentUserEmail;
                AppMobileSettings.UserId = loginResponse.SuccessResponse?.Id;
                AppMobileSettings.VirtualCardNumber = loginResponse.SuccessResponse?.Tarjeta;
                SessionManager.Instance.SetTokenValue(loginResponse.SuccessResponse?.Token);
                SessionManager.Instance.SetTokenExpirationTime(DateTime.Now.AddDays(1).ToString("O"));
                try
                {
                    Task.Run(async () =>
                    {
                        if (!string.IsNullOrWhiteSpace(AppMobileSettings.DeviceToken))
                        {
                            await SessionManager.Instance.SetDeciveToken(AppMobileSettings.UserId, AppMobileSettings.DeviceToken);
                        }
                    });
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// Chooses the first real screen from stored flags. Non-guests get the member shell.
        /// Signed-in users and guests go home with the flyout enabled, and everyone else goes to
        /// login with it disabled. Any error sends the user to login.
        /// </summary>
        private static async Task StartApp()
        {
            try
            {
                // App config loads in the background without being awaited, so ShowMembership may
                // be set after the shell is already visible; a missing "BOTON1" entry sets it to
                // false.
                Task.Run(async () =>
                {
                    try
                    {
                        var appConfigResponse = await SessionManager.Instance.GetAppConfig();
                        if (appConfigResponse.IsSuccess)
                        {
                            AppMobileSettings.ShowMembership = appConfigResponse.SuccessResponse?.FirstOrDefault(i => i.Codigo == "BOTON1")?.Mostrar ?? false;
                        }
                    }
                    catch
                    {


                    }
                });
                if (!AppMobileSettings.IsGuestUser)
                    Application.Current.MainPage = new AppShell();
                if (AppMobileSettings.IsLogin || AppMobileSettings.IsGuestUser)
                {
                    // A stored member session missing an email or user id is treated as broken and
                    // signed out instead of opening home.
                    if (AppMobileSettings.IsLogin && (string.IsNullOrEmpty(AppMobileSettings.UserEmail) || string.IsNullOrEmpty(AppMobileSettings.UserId)))
                    {
                        await LogOut();
                        return;
                    }
                    Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;
                    await Shell.Current.GoToAsync("//home", true);
                }
                else
                {
                    Shell.Current.FlyoutBehavior = FlyoutBehavior.Disabled;
                    await Shell.Current.GoToAsync("//login", true);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Shell.Current.FlyoutBehavior = FlyoutBehavior.Disabled;
                await Shell.Current.GoToAsync("//login", true);
            }
        }

        /// <summary>
        /// Sets the session flags first, then shows the loading page while it waits for the app
        /// config, so ShowMembership is already known when the member shell is built. A failed
        /// config call keeps the previous value.
        /// </summary>
        public static async Task LogIn()
        {
            AppMobileSettings.IsLogin = true;
            AppMobileSettings.IsGuestUser = false;
            Xamarin.Forms.Application.Current.MainPage = new LoadingPage();
            try
            {
                var appConfigResponse = await SessionManager.Instance.GetAppConfig();
                if (appConfigResponse.IsSuccess)
                {
                    AppMobileSettings.ShowMembership = appConfigResponse.SuccessResponse?.FirstOrDefault(i => i.Codigo == "BOTON1")?.Mostrar ?? false;
                }
            }
            catch
            {


            }
            Xamarin.Forms.Application.Current.MainPage = new AppShell();
            Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;
            await Shell.Current.GoToAsync("//home", true);
        }

        /// <summary>
        /// Clears the token and hides membership before showing the guest shell, so a guest carries
        /// no member state.
        /// </summary>
        public static async Task LogInAsGuest()
        {
            AppMobileSettings.IsLogin = false;
            AppMobileSettings.IsGuestUser = true;
            AppMobileSettings.ShowMembership = false;
            SessionManager.Instance.SetTokenValue("");
            Xamarin.Forms.Application.Current.MainPage = new AppShellGuest();
            Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;
            await Shell.Current.GoToAsync("//home", true);
        }

        /// <summary>
        /// Clears all session state: login and provider flags, guest mode, the token, secure
        /// storage and membership info, and signs out of Firebase and Facebook. It does not
        /// navigate, so the caller must route to login afterwards, as GetVersionAsync does.
        /// </summary>
        public static void StartSettings()
        {
            AppMobileSettings.IsLogin = false;       
            AppMobileSettings.IsAppleLoginIn = false;
            AppMobileSettings.IsGoogleLoginIn = false;
            AppMobileSettings.IsFacebookLoginIn = false;
            AppMobileSettings.IsGuestUser = false;
            AppMobileSettings.ShowMembership = false;
            SessionManager.Instance.SetTokenValue("");
            // Firebase sign-out runs only when a Firebase user is present.
            if (AuthFirebaseManager.Instance.HasCurrentUser)
            {
                AuthFirebaseManager.Instance.LogOut();
            }
            AppMobileSettings.ClearAllSecure();
            MembershipSubscriptionInfo = null;
            FacebookManager.Instance.Logout();
        }
    }
}
