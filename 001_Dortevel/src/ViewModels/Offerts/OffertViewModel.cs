/*
 * Loads the user's promotions from SessionManager and maps each one to a Post for a bindable list.
 * Two mutually exclusive flags choose between app offers and stored offers, and each switch
 * reloads. When the page appears for a signed-in user, a missing email triggers sign-out.
 * Otherwise a pending push notification saved in AppSettings is replayed on a background task as
 * an alert that can navigate to a matching page. LoadData drives IsBusy and NoData, and NoData's
 * setter starts or stops the HUD to match IsBusy.
 */
using Dortevel.Enums;
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Offerts;
using Dortevel.Services;
using Dortevel.ViewModels.Base;
using Dortevel.ViewModels.Navigation;
using Dortevel.Views.MyBees;
using Dortevel.Views.Notifications;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dortevel.ViewModels.Offerts
{
    public class OffertViewModel : BaseViewModel
	{
		#region <variables>
        /// <summary>
        /// Becomes true when the last load had no connection, a failed call or an empty promotion
        /// list.
        /// </summary>
        private bool _noData;
        private List<Post> _postsList;
        private Post ProductHeader;
        private CommandExtended _onPromotionsCommand;

        private CommandExtended _onRefreshCommand;
        private bool _isRefreshing;
        private bool _isBusy;
        #endregion

        #region Constructor
        /// <summary>
        /// Starts loading with app offers selected without awaiting it, so the constructor returns
        /// before the data arrives.
        /// </summary>
        public OffertViewModel()
        {
            PageName = "Ofertas";
            IsOffertAppSelected = true;
            _ = LoadData();
        }

        /// <summary>
        /// Selects stored offers instead; the bool's value is never read, so any call of this
        /// overload behaves the same.
        /// </summary>
        public OffertViewModel(bool display)
        {
            PageName = "Ofertas";
            IsOffertStoredSelected = true;
            IsOffertAppSelected = false;
            _ = LoadData();
        }

        #endregion

        #region Public

        private bool _isOffertAppSelected;
        

        /// <summary>
        /// The setter skips unchanged values, so no redundant PropertyChanged is raised.
        /// </summary>
        public bool IsOffertAppSelected
        {
            get => _isOffertAppSelected;
            set
            {
                if (_isOffertAppSelected == value)
                {
                    return;
                }

                _isOffertAppSelected = value;
                OnPropertyChanged(nameof(IsOffertAppSelected));
            }
        }

        private bool _isOffertStoredSelected;


        public bool IsOffertStoredSelected
        {
            get => _isOffertStoredSelected;
            set
            {
                if (_isOffertStoredSelected == value)
                {
                    return;
                }

                _isOffertStoredSelected = value;
                OnPropertyChanged(nameof(IsOffertStoredSelected));
            }
        }

        private CommandExtended _offertApp;

        /// <summary>
        /// The command is created lazily on first read and the same instance is reused afterwards.
        /// </summary>
        public CommandExtended OnOffertApp
        {
            get
            {
                return _offertApp ?? (_offertApp = new CommandExtended(ExecuteOffertAppCommand));
            }
        }

        /// <summary>
        /// Both flags are set before loading, because LoadData reads IsOffertStoredSelected to pick
        /// which offers to request and stamps it on every Post.
        /// </summary>
        async Task ExecuteOffertAppCommand()
        {
            IsOffertAppSelected = true;
            IsOffertStoredSelected = false;
            await LoadData();
        }

        private CommandExtended _offertStored;

        public CommandExtended OnOffertStored
        {
            get
            {
                return _offertStored ?? (_offertStored = new CommandExtended(ExecuteOffertStoredCommand));
            }
        }

        async Task ExecuteOffertStoredCommand()
        {
            IsOffertStoredSelected = true;
            IsOffertAppSelected = false;
            await LoadData();
        }

        /// <summary>
        /// Signs the user out. A Facebook login first requires internet, logs out of Facebook and
        /// clears both login flags, while a plain login only clears IsLoginIn. Then the stored
        /// profile fields are blanked, the modal page and pushed pages are popped, and the first
        /// InitializePage on the app navigation stack is told to navigate to Login. Any exception
        /// is swallowed.
        /// </summary>
        async Task ExecuteSignOffCommand()
        {

            try
            {
                if (AppSettings.GetBoleanProperty("IsFacebbokLoginIn"))
                {

                    // Without internet the method returns before clearing anything, so a Facebook
                    // user stays signed in.
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        await Application.Current.MainPage.DisplayAlert("Error", "No hay conexión a internet", "Ok");
                        return;
                    }

                    DependencyService.Get<IFacebookManager>().Logout();
                    AppSettings.SetBoleanProperty("IsFacebbokLoginIn", false);
                    AppSettings.SetBoleanProperty("IsLoginIn", false);
                }
                else if (AppSettings.GetBoleanProperty("IsLoginIn"))
                {
                    AppSettings.SetBoleanProperty("IsLoginIn", false);
                }
                // These fields are blanked for both login kinds, and also when neither login flag
                // was set.
                AppSettings.SetProperty("UserName", string.Empty);
                AppSettings.SetProperty("UserLastName", string.Empty);
                AppSettings.SetProperty("IdUser", string.Empty);
                AppSettings.SetProperty("Email", string.Empty);
                AppSettings.SetProperty("UrlPicture", string.Empty);
                AppSettings.SetProperty("Password", string.Empty);
                AppSettings.SetProperty("UserBarCode", string.Empty);

                await NavigationPageHelper.Instance.PopModalAsync();
                await NavigationPageHelper.Instance.PopToRootAsync();

                // Only the first InitializePage found receives the Login navigation; the loop
                // returns right after it.
                var s = App.AppNavigation?.NavigationStack?.ToList();
                foreach (var page in s)
                {
                    if (page is Views.Navigation.InitializePage)
                    {
                        var initCiti = page.BindingContext as InitializeViewModel;
                        initCiti.Navigate(PageNavigation.Login);
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// As an async void override, the caller does not wait for the sign-out or the push
        /// handling below.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();
            if (AppSettings.GetBoleanProperty("IsLoginIn"))
            {
                // A login with no stored email is treated as invalid and signed out instead of
                // handling any pending push.
                if (string.IsNullOrWhiteSpace(AppSettings.GetProperty("Email")))
                {
                    await ExecuteSignOffCommand();
                    return;
                }
                // The pending-push check runs on a thread-pool task, and all UI work is sent back
                // with BeginInvokeOnMainThread.
                await Task.Run(() =>
                {
                    try
                    {

                        var isPush = AppSettings.GetBoleanProperty("NavigatetoPush");
                        if (isPush)
                        {
                            // With no stored title, NavigatetoPush stays set, so the same check
                            // repeats on the next appearance.
                            if (string.IsNullOrEmpty(AppSettings.GetProperty("Title")))
                            {
                                return;
                            }

                            // The flag is cleared before parsing and showing anything, so each
                            // stored push is handled at most once, even if a later step throws.
                            AppSettings.SetBoleanProperty("NavigatetoPush", false);
                            // The stored category is an integer string cast to the enum. A value
                            // that fails to parse throws here, and the empty catch below drops the
                            // push.
                            var category = (PushNotificationCategory)int.Parse(AppSettings.GetProperty("category"));
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                IsBusy = false;
                                // Most categories show a two-button alert and navigate only when
                                // the user picks Ver. SoloHoy shows a single Ok alert, AppRate
                                // shows no alert, and an unlisted category does nothing.
                                switch (category)
                                {
                                    case PushNotificationCategory.Detallada:
                                        if (await Application.Current.MainPage.DisplayAlert(AppSettings.GetProperty("Title"),
                                                AppSettings.GetProperty("Message"), "Ver", "Descartar"))
                                        {
                                            await NavigationPageHelper.Instance.PushAsync(new NotificationsListPage(false), true);
                                        }
                                        break;
                                    case PushNotificationCategory.PaginaWeb:
                                        if (await Application.Current.MainPage.DisplayAlert(AppSettings.GetProperty("Title"),
                                                AppSettings.GetProperty("Message"), "Ver", "Descartar"))
                                        {
                                            await NavigationPageHelper.Instance.PushAsync(new WebViewPage(AppSettings.GetProperty("extra"), true, false), true);
                                        }
                                        break;
                                    case PushNotificationCategory.Pop:
                                        if (await Application.Current.MainPage.DisplayAlert(AppSettings.GetProperty("Title"),
                                                AppSettings.GetProperty("Message"), "Ver", "Descartar"))
                                        {

                                            await NavigationPageHelper.Instance.PushAsync(new NotificationDetailsPage(AppSettings.GetProperty("ID")), true);
                                        }
                                        break;
                                    case PushNotificationCategory.AppReward:
                                        if (await Application.Current.MainPage.DisplayAlert(AppSettings.GetProperty("Title"),
                                                AppSettings.GetProperty("Message"), "Ver", "Descartar"))
                                        {
                                            await NavigationPageHelper.Instance.PushAsync(new MyBeesPage(), true);
                                        }
                                        break;
                                    case PushNotificationCategory.AppOferts:
                                        if (await Application.Current.MainPage.DisplayAlert(AppSettings.GetProperty("Title"),
                                               AppSettings.GetProperty("Message"), "Ver", "Descartar"))
                                        {
                                            await NavigationPageHelper.Instance.GoToOfferts(true);
                                        }
                                        break;
                                    case PushNotificationCategory.StoredOferts:
                                        if (await Application.Current.MainPage.DisplayAlert(AppSettings.GetProperty("Title"),
                                               AppSettings.GetProperty("Message"), "Ver", "Descartar"))
                                        {
                                            await NavigationPageHelper.Instance.GoToSoredOfferts(true);
                                        }
                                        break;
                                    case PushNotificationCategory.AppProducts:
                                        if (await Application.Current.MainPage.DisplayAlert(AppSettings.GetProperty("Title"),
                                                AppSettings.GetProperty("Message"), "Ver", "Descartar"))
                                        {
                                            await NavigationPageHelper.Instance.GoToProducts(true);
                                        }
                                        break;
                                    case PushNotificationCategory.SoloHoy:
                                        await Application.Current.MainPage.DisplayAlert(AppSettings.GetProperty("Title"),
                                                AppSettings.GetProperty("Message"), "Ok");
                                        break;
                                    // App.CheckAppRate runs off the UI thread. The rate popup,
                                    // built from the second item, is pushed on the main thread
                                    // only when the first item is true.
                                    case PushNotificationCategory.AppRate:
                                        _ = Task.Run(async () =>
                                        {
                                            var result = await App.CheckAppRate();
                                            if (result.Item1)
                                            {
                                                Device.BeginInvokeOnMainThread(async () =>
                                                {
                                                    await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(App.AppNavigation, new RateAppPage(result.Item2), true);
                                                });
                                            }
                                        });
                                        break;
                                }
                            });
                        }
                    }
                    catch
                    {
                    }
                });



            }

        }

        /// <summary>
        /// IsRefreshing is set only by ExecuteRefreshCommand, which wraps its load with it.
        /// </summary>
        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }

            set
            {
                if (_isRefreshing == value)
                {
                    return;
                }

                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        /// <summary>
        /// The list is compared by reference, so assigning a new list always notifies, while
        /// changing items in the current list would not.
        /// </summary>
        public List<Post> PostsList
        {
            get
            {
                return _postsList;
            }

            set
            {
                if (_postsList == value)
                {
                    return;
                }

                _postsList = value;
                OnPropertyChanged(nameof(PostsList));
            }


        }





        /// <summary>
        /// This setter does not skip equal values. Every assignment re-syncs the HUD with the
        /// current IsBusy and raises PropertyChanged. For example, on a normal load NoData is set
        /// while IsBusy is still true, so StartHud runs, and LoadData's closing block then stops
        /// it.
        /// </summary>
        public bool NoData
        {
            get => _noData;
            set
            {
                _noData = value;
                if (IsBusy)
                {
                    StartHud();
                }
                else
                {
                    StopHud();
                }

                OnPropertyChanged(nameof(NoData));
            }
        }

        /// <summary>
        /// This overrides the base IsBusy with its own backing field and notifies on every
        /// assignment, even an unchanged one.
        /// </summary>
        public override bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }



        /// <summary>
        /// Pushes CuponDetailPage with the ProductHeader field as its argument.
        /// </summary>
        public CommandExtended PromotionsCommand
        {
            get
            {
                return _onPromotionsCommand ?? (_onPromotionsCommand = new CommandExtended(ExecutePromotionsCommand));
            }
        }



        public CommandExtended OnRefreshCommand
        {
            get
            {

                return _onRefreshCommand ?? (_onRefreshCommand = new CommandExtended(ExecuteRefreshCommand));
            }
        }

       


        async Task ExecutePromotionsCommand()
        {
            await NavigationPageHelper.Instance.PushAsync(new CuponDetailPage(ProductHeader), true);
        }

        /// <summary>
        /// Passes false so IsBusy and the HUD stay off, leaving the pull-to-refresh indicator
        /// driven by IsRefreshing.
        /// </summary>
        async Task ExecuteRefreshCommand()
        {
            IsRefreshing = true;

            await LoadData(false);

            IsRefreshing = false;

        }

        /// <summary>
        /// Fetches offers for the stored user id, choosing app or stored offers from
        /// IsOffertStoredSelected. displayRefresching decides whether IsBusy and the HUD are
        /// toggled around the call.
        /// </summary>
        async Task LoadData(bool displayRefresching = true)
        {
            // Without internet, NoData is set and an alert is shown, IsBusy is left alone and
            // PostsList keeps its previous contents.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                NoData = true;
                await Application.Current.MainPage.DisplayAlert("Error", "No hay conexión a internet", "Ok");
                return;
            }
            if (displayRefresching)
                IsBusy = true;

            var id = AppSettings.GetProperty("IdUser");
            // Item1 of the result reports success, and Item2 carries the response whose
            // Data.Promociones is mapped below.
            var result = await SessionManager.Instance.GetOfferts(id, IsOffertStoredSelected);
            if (result.Item1)
            {
                // A null response, null Data or an empty Promociones all count as no data;
                // PostsList then keeps what it held before.
                if (result.Item2 != null && result.Item2.Data != null && result.Item2.Data.Promociones.Count > 0)
                {
                    var list = new List<Post>();
                    var count = 0;
                    // Each promotion's text, images, validity, legal text, shared description and
                    // products are copied onto a fresh Post together with the current selection
                    // flag.
                    foreach (var offert in result.Item2.Data.Promociones)
                    {
                        var post = new Post();
                        post.Id = count + 1;
                        post.Title = offert.Descripcion;
                        post.BackgroundImage = offert.Imagen;
                        post.DetaildImage = offert.Cupon;
                        post.When = offert.Vigencia;
                        post.Legales = offert.Legales;
                        post.Comparticion = offert.DescripcionCompartida;
                        post.ProductosParticipantes = offert.Productos;
                        post.IsOffertStoredSelected = IsOffertStoredSelected;
                        list.Add(post);
                    }
                    // The whole list is replaced at once, which raises a single PropertyChanged
                    // for the bound view.
                    PostsList = list;
                    NoData = false;
                }
                else
                {
                    NoData = true;
                }

            }
            else
            {
                NoData = true;
            }
            // StopHud is called directly because the earlier NoData assignment ran while IsBusy
            // was true and so started the HUD.
            if (displayRefresching)
            {
                IsBusy = false;
                StopHud();
            }
        }

        #endregion


    }
}
