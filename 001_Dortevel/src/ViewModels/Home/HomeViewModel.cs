/*
 * The constructor starts the load without awaiting it, and OnAppearing starts it again while
 * either list is still empty. One load fills promotions and then stores, in that order, and a flag
 * makes any call that overlaps a running load return at once. Promotions are appended and filtered
 * by id, while stores are cleared and refilled, sorted by distance from the device's position when
 * location permission is granted. Taps go through OnPromotionCommand and the SelectedStore setter,
 * which both navigate.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dortevel.Helpers;
using Dortevel.Model.Api;
using Dortevel.ViewModels.Base;
using Dortevel.Views.Promotion;
using LanbeLia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dortevel.ViewModels.Home
{
    /// <summary>
    /// Home: the promotions strip (cards built by HomePage.CreatePromotionTemplate, a tap opens
    /// PromotionDetailsPage) and the stores nearest to the user (rows built by
    /// HomePage.LoadDataTemplate, a tap opens the store on the stores map). ScanAction asks the
    /// page to open the QR scanner of its toolbar.
    /// </summary>
    public class HomeViewModel : BaseViewModel
    {
        /// <summary>
        /// This collection is never replaced by the load, only added to, so duplicates across
        /// retries are avoided by the id check in LoadPromotionsAsync.
        /// </summary>
        private ObservableCollection<Model.Promotion> _promotions = new ObservableCollection<Model.Promotion>();
        private ObservableCollection<HomeStoreItem> _stores = new ObservableCollection<HomeStoreItem>();
        private HomeStoreItem _selectedStore;
        private ICommand _onPromotionCommand;
        private ICommand _scanCommand;
        /// <summary>
        /// True for the whole of LoadDataAsync. An OnAppearing call that comes while the
        /// constructor's load is still running returns at once instead of loading twice.
        /// </summary>
        private bool _loadingData;

        public Action ScanAction;

        public HomeViewModel()
        {
            // Not awaited. LoadDataAsync catches and logs exceptions from both loads itself, and
            // the lists fill when the answers arrive.
            LoadDataAsync();
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();
            // A load that found nothing (no network, server error) is tried again on return.
            if (Promotions.Count == 0 || Stores.Count == 0)
            {
                // Both lists are fetched again even if only one is empty. This duplicates nothing,
                // because known promotion ids are skipped and the store list is cleared before
                // refilling.
                await LoadDataAsync();
            }
        }

        #region Properties

        public bool IsGuest => AppMobileSettings.IsGuestUser;

        public ObservableCollection<Model.Promotion> Promotions
        {
            get => _promotions;
            set => SetProperty(ref _promotions, value);
        }

        public ObservableCollection<HomeStoreItem> Stores
        {
            get => _stores;
            set => SetProperty(ref _stores, value);
        }

        /// <summary>
        /// The tapped store row: it opens the stores map on that store and the selection is
        /// cleared, so the same row can be tapped again.
        /// </summary>
        public HomeStoreItem SelectedStore
        {
            get => _selectedStore;
            set
            {
                // SetProperty is true only for a new value, and null never navigates. OpenStore's
                // reset to null re-enters here without opening anything.
                if (SetProperty(ref _selectedStore, value) && value != null)
                {
                    OpenStore(value);
                }
            }
        }

        public ICommand OnPromotionCommand =>
            _onPromotionCommand ?? (_onPromotionCommand = new Command<Model.Promotion>(ExecutePromotionCommand));

        /// <summary>
        /// ScanAction is a public field; while nothing is assigned to it the command does nothing.
        /// </summary>
        public ICommand ScanCommand =>
            _scanCommand ?? (_scanCommand = new Command(() => ScanAction?.Invoke()));

        #endregion

        #region Methods

        private async void ExecutePromotionCommand(Model.Promotion promotion)
        {
            if (promotion == null)
                return;
            await Shell.Current.Navigation.PushAsync(new PromotionDetailsPage(promotion), true);
        }

        private async void OpenStore(HomeStoreItem store)
        {
            SelectedStore = null;
            // A null Id becomes an empty id. Escaping keeps the id one query value, so "A&B" is
            // sent as "A%26B".
            await Shell.Current.GoToAsync($"//stores?id={Uri.EscapeDataString(store.Id ?? "")}");
        }

        private async Task LoadDataAsync()
        {
            if (_loadingData)
                return;
            _loadingData = true;
            // An exception in the promotions load skips the stores load. Every exception is caught
            // and logged, so the flag reset below is reached after a failure too.
            try
            {
                await LoadPromotionsAsync();
                await LoadStoresAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            _loadingData = false;
        }

        private async Task LoadPromotionsAsync()
        {
            var response = await SessionManager.Instance.Promotions();
            // A failed or empty answer leaves the current promotions untouched; the next
            // OnAppearing retries while the list is empty.
            if (response?.IsSuccess != true || response.SuccessResponse == null)
                return;

            foreach (var item in response.SuccessResponse)
            {
                // Ids that don't parse as int are dropped, so "12" is kept and "A1" is skipped. An
                // id already in the list is skipped as well.
                if (!int.TryParse(item.Id, out var id) || Promotions.Any(i => i.Id == id))
                    continue;
                Promotions.Add(new Model.Promotion()
                {
                    Id = id,
                    Image = item.Imagen,
                    ImageDetails = item.ImagenDetalle,
                    ImageHome = item.ImagenHome,
                    ListImage = item.ImagenHome,
                    Name = item.Nombre,
                    ProductName = item.Nombre,
                    Promo = "",
                    PromoTexto = "",
                    Message = ""
                });
            }

            // The first and last cards get the outer margins of the strip.
            if (Promotions.Count > 0)
            {
                // With a single promotion First and Last are the same object, so the second
                // assignment wins and its padding is Thickness(0, 1, 13.17, 1).
                Promotions.First().ItemPadding = new Thickness(13.17, 1, 17, 1);
                Promotions.Last().ItemPadding = new Thickness(0, 1, 13.17, 1);
            }
        }

        private async Task LoadStoresAsync()
        {
            var response = await SessionManager.Instance.Stores();
            // On failure the stores listed before stay in place.
            if (response?.IsSuccess != true || response.SuccessResponse == null)
                return;

            Location location = null;
            try
            {
                // A refused permission or a location error leaves location null. Stores are still
                // listed, with no distance shown.
                if (await Helper.CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse()) == PermissionStatus.Granted)
                {
                    location = await Geolocation.GetLocationAsync();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            // Without a location every DistanceKm is double.MaxValue. OrderBy is stable, so the
            // server's order is kept.
            var items = response.SuccessResponse
                .Select(store => new HomeStoreItem(store, location))
                .OrderBy(i => i.DistanceKm)
                .ToList();

            // The bound collection is refilled in place rather than replaced.
            Stores.Clear();
            foreach (var item in items)
            {
                Stores.Add(item);
            }
        }

        #endregion
    }

    /// <summary>
    /// One row of Home's nearest stores: ListText is the store's name and address, Distancia its
    /// distance from the user ("1.2 km"), empty when the position is unknown.
    /// </summary>
    public class HomeStoreItem
    {
        public HomeStoreItem(StoreModel store, Location location)
        {
            Id = store.Id;
            // A null Nombre leaves the first line empty. ToUpper follows the current culture.
            ListText = $"{store.Nombre?.ToUpper()}\n{store.Direccion}";
            if (location != null)
            {
                DistanceKm = DistanceInKm(location.Latitude, location.Longitude, store.Latitud, store.Longitud);
                // The invariant culture keeps a dot whatever the device locale, so 1.234 km shows
                // as "1.2 km".
                Distancia = DistanceKm.ToString("0.0", CultureInfo.InvariantCulture) + " km";
            }
            else
            {
                // double.MaxValue sorts stores with no known distance after every store with one.
                DistanceKm = double.MaxValue;
                Distancia = "";
            }
        }

        public string Id { get; }

        public string ListText { get; }

        public string Distancia { get; }

        public double DistanceKm { get; }

        /// <summary>Great-circle distance (haversine, earth radius 6371 km).</summary>
        private static double DistanceInKm(double lat1, double lon1, double lat2, double lon2)
        {
            double ToRad(double d) => d * Math.PI / 180;
            var dLat = ToRad(lat2 - lat1);
            var dLon = ToRad(lon2 - lon1);
            // a is the haversine term, sin²(dLat/2) + cos φ1·cos φ2·sin²(dLon/2), with every angle
            // in radians.
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                    Math.Cos(ToRad(lat1)) * Math.Cos(ToRad(lat2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            // Worked case: two points one degree of latitude apart on the same meridian give dLat
            // ≈ 0.017453, a ≈ 7.615e-5 and a central angle ≈ 0.017453, so 6371 × 0.017453 ≈ 111.2
            // km.
            return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }
}
