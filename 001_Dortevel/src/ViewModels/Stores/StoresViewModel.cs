/*
 * Builds map pins from the store list, filters them by normalized search text and an optional
 * terrace flag, and sets the map centre. LoadDataAsync fills _stores and then calls ShowPins,
 * which rebuilds PinCollection from _stores, SearchStoresText and _onlyTerraces; the search
 * command, the clear command and OnAppearing all reuse ShowPins. Position goes to the requested
 * store, else the device location, else the first store, else stays as it was. The constructor
 * starts a load without awaiting it, and OnAppearing loads again only while no store is held.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Dortevel.Controls;
using Dortevel.Helpers;
using Dortevel.Model.Api;
using Dortevel.ViewModels.Base;
using LanbeLia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Dortevel.ViewModels.Stores
{
    /// <summary>
    /// The stores map: one pin per store from GET /tiendas, centred on the store given by the
    /// "id" query (StoresPage.StoreId), else on the user. The search keeps the pins whose name or
    /// address contains the text (without case or accents); clearing it shows every store again.
    /// A StoresTerrazas notification (AppMobileSettings.IsStoresTerrazas) shows the stores with a
    /// terrace, once.
    /// </summary>
    public class StoresViewModel : BaseViewModel
    {
        private readonly string _storeId;
        private List<StoreModel> _stores = new List<StoreModel>();
        private ObservableCollection<CustomPin> _pinCollection = new ObservableCollection<CustomPin>();
        private Position _position;
        private string _searchStoresText = "";
        private bool _searching;
        private bool _onlyTerraces;
        private bool _loadingData;
        private ICommand _onSearchCommand;
        private ICommand _onClearSearchCommand;

        public StoresViewModel(string storeId)
        {
            // A null id is kept as empty text, which the Id lookup in LoadDataAsync then compares
            // against.
            _storeId = storeId ?? "";
            LoadDataAsync();
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();
            // The flag is read and cleared here, so the terrace-only view follows one
            // notification; ShowPins filters whatever stores are already held, and the
            // clear-search command turns the filter off again.
            if (AppMobileSettings.IsStoresTerrazas)
            {
                AppMobileSettings.IsStoresTerrazas = false;
                _onlyTerraces = true;
                ShowPins();
            }
            // An empty list means the first load failed or has not finished yet.
            if (_stores.Count == 0)
            {
                await LoadDataAsync();
            }
        }

        #region Properties

        public ObservableCollection<CustomPin> PinCollection
        {
            get => _pinCollection;
            set => SetProperty(ref _pinCollection, value);
        }

        public Position Position
        {
            get => _position;
            set => SetProperty(ref _position, value);
        }

        public string SearchStoresText
        {
            get => _searchStoresText;
            set => SetProperty(ref _searchStoresText, value);
        }

        public bool Searching
        {
            get => _searching;
            set => SetProperty(ref _searching, value);
        }

        public ICommand OnSearchCommand =>
            _onSearchCommand ?? (_onSearchCommand = new Command(ExecuteSearchCommand));

        public ICommand OnClearSearchCommand =>
            _onClearSearchCommand ?? (_onClearSearchCommand = new Command(ExecuteClearSearchCommand));

        #endregion

        #region Methods

        private async Task LoadDataAsync()
        {
            // While a load is running, further calls return at once instead of fetching a second
            // time.
            if (_loadingData)
                return;
            _loadingData = true;
            try
            {
                var response = await SessionManager.Instance.Stores();
                if (response?.IsSuccess == true && response.SuccessResponse != null)
                {
                    // A failed or empty response keeps the previous list, so pins from an earlier
                    // load are not wiped.
                    _stores = response.SuccessResponse;
                }
                // Pins are rebuilt with the current search text and terrace filter, so a load that
                // finishes after the user typed still shows only matches.
                ShowPins();

                // Example: StoreId "12" centres the map on the store whose Id is "12"; an empty or
                // unknown id moves to the user's location instead.
                var store = _stores.FirstOrDefault(s => s.Id == _storeId);
                if (store != null)
                {
                    Position = new Position(store.Latitud, store.Longitud);
                }
                else
                {
                    await MoveToUserAsync();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            // Reset after the catch as well, so an exception does not block later loads.
            _loadingData = false;
        }

        private async Task MoveToUserAsync()
        {
            try
            {
                // If permission is not granted, no location comes back, or an exception is thrown,
                // the map falls back to the first store; with no stores, Position is left as it
                // was.
                if (await Helper.CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse()) == PermissionStatus.Granted)
                {
                    var location = await Geolocation.GetLocationAsync();
                    if (location != null)
                    {
                        Position = new Position(location.Latitude, location.Longitude);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            var first = _stores.FirstOrDefault();
            if (first != null)
            {
                Position = new Position(first.Latitud, first.Longitud);
            }
        }

        /// <summary>
        /// Rebuilds the pins from the stores that pass the search text (and the terrace filter).
        /// </summary>
        private List<StoreModel> ShowPins()
        {
            var text = Normalize(SearchStoresText);
            // Both filters must pass: with _onlyTerraces set only stores whose Terraza is true
            // remain, and an empty normalized text lets every remaining store through.
            var shown = _stores
                .Where(s => !_onlyTerraces || s.Terraza)
                .Where(s => text.Length == 0 || Normalize(s.Nombre).Contains(text) || Normalize(s.Direccion).Contains(text))
                .ToList();

            // The same collection is cleared and refilled rather than replaced, so the map's
            // binding sees item changes.
            PinCollection.Clear();
            foreach (var store in shown)
            {
                // ID is the same constant on every pin; IdItem carries the store's own id.
                PinCollection.Add(new CustomPin
                {
                    ID = "Dortevel",
                    IdItem = store.Id,
                    Title = store.Nombre,
                    Subtitle = store.Direccion,
                    Label = store.Nombre,
                    Address = store.Direccion,
                    Position = new Position(store.Latitud, store.Longitud),
                });
            }
            return shown;
        }

        private void ExecuteSearchCommand()
        {
            Searching = true;
            try
            {
                var shown = ShowPins();
                var first = shown.FirstOrDefault();
                // Only a non-empty search moves the map, to the first match in server order; no
                // match leaves the centre unchanged.
                if (first != null && Normalize(SearchStoresText).Length > 0)
                {
                    Position = new Position(first.Latitud, first.Longitud);
                }
            }
            finally
            {
                Searching = false;
            }
        }

        private void ExecuteClearSearchCommand()
        {
            SearchStoresText = "";
            // Clearing also drops the terrace-only filter that a notification may have set.
            _onlyTerraces = false;
            ShowPins();
        }

        /// <summary>Lower case without accents, so "condesa" finds "CONDESA" and "alvaro" "Álvaro".</summary>
        private static string Normalize(string value)
        {
            // Null, empty or whitespace-only text becomes empty, which ShowPins treats as no
            // search.
            if (string.IsNullOrWhiteSpace(value))
                return "";
            // Lower-casing comes first, then FormD splits accented letters: "Á" becomes "á", then
            // "a" plus a combining accent, and the loop drops that NonSpacingMark, leaving "a".
            var decomposed = value.Trim().ToLowerInvariant().Normalize(NormalizationForm.FormD);
            var builder = new StringBuilder();
            foreach (var c in decomposed)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    builder.Append(c);
            }
            return builder.ToString();
        }

        #endregion
    }
}
