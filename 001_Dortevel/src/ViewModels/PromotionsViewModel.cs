/*
 * Backs a promotions carousel. It fetches promotions through SessionManager.Instance.Promotions(),
 * appends any whose Id is not already present to the Promotions collection, and exposes the item
 * at Position through Name, Promotion, PromotionText and Message. The left and right commands move
 * Position and wrap around at either end, and each change of Position raises notifications for
 * those dependent properties. A secure boolean setting under the ReloadData key records whether
 * the last load failed: the constructor clears it, LoadDataAsync sets it from the outcome, and
 * OnAppearing reloads only when it is set. ItemNumber keeps one star-width grid column per
 * promotion and is resized whenever it is read after a notification.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Dortevel.Controls;
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Model.Api;
using Dortevel.Resx;
using Dortevel.ViewModels.Base;
using Dortevel.Views;
using LanbeLia.Services;
using Xamarin.Forms;

namespace Dortevel.ViewModels
{
    public class PromotionsViewModel : BaseViewModel
    {
        #region private  

        private Model.Promotion _promotion;
        private ICommand _onShowDetailsCommand;
        private ICommand _onScrollLeftCommand;
        private ICommand _onScrollRightCommand;
        private Command _refreshCommand;
        private int _position;
        private bool _isRefreshing;
        /// <summary>
        /// _imageH and _imageW are used only as the aspect ratio in HeightImage; 498/355 is about
        /// 1.403.
        /// </summary>
        private double _imageH = 498;
        private double _imageW = 355;
        private bool _showDetails = true;
        /// <summary>
        /// Re-entrancy guard for LoadDataAsync: a call made while a load is running returns at
        /// once.
        /// </summary>
        private bool _loadingData;
        private ObservableCollection<Model.Promotion> _promotions = new ObservableCollection<Model.Promotion>();
        /// <summary>
        /// ItemNumber returns this same instance on every read and resizes it in place.
        /// </summary>
        private ColumnDefinitionCollection _itemNumber = new ColumnDefinitionCollection();
        /// <summary>
        /// Key of the secure boolean setting that means the promotions must be loaded again.
        /// </summary>
        private const string ReloadData = "reloadpromosdata";
        #endregion

        #region Constructor 
        public PromotionsViewModel()
        {
            // Cleared before the first load; LoadDataAsync sets it back to true if that load fails
            // or throws.
            AppMobileSettings.SetSecureProperty(ReloadData, false);
            Promotions.CollectionChanged += Promotions_CollectionChanged;
            // Not awaited, so the constructor returns at once and promotions arrive later through
            // CollectionChanged.
            LoadDataAsync();
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();

            // Reloads only when the last load failed or threw; a successful response stores false.
            if (AppMobileSettings.GetSecureProperty(ReloadData))
            {
                await LoadDataAsync();
            }
            // Reading ItemNumber after this notification resizes the column collection to the
            // current promotion count.
            OnPropertyChanged(nameof(ItemNumber));
        }
        #endregion

        #region Properties

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public Command RefreshCommand =>
            _refreshCommand ?? (_refreshCommand = new Command(ExecuteRefreshCommand));

        public double WidthImage
        {
            // Screen width minus 20; for example, a width of 375 gives 355.
            get { return App.ScreenWidth - 20; }
        }

        /// <summary>
        /// Keeps the 498:355 ratio, so a WidthImage of 355 gives a height of 498.
        /// </summary>
        public double HeightImage => WidthImage * (_imageH / _imageW);

        /// <summary>
        /// ElementAtOrDefault with ?. yields null instead of throwing when Position is outside the
        /// collection, for example before any promotion has loaded.
        /// </summary>
        public string Name => Promotions.ElementAtOrDefault(Position)?.ProductName;

        public string Promotion => Promotions.ElementAtOrDefault(Position)?.Promo;

        public string PromotionText => Promotions.ElementAtOrDefault(Position)?.PromoTexto;

        public string Message => Promotions.ElementAtOrDefault(Position)?.Message;

        public bool IsGuest =>
           AppMobileSettings.IsGuestUser;

        public ObservableCollection<Model.Promotion> Promotions
        {
            get => _promotions;
            set
            {
                // ItemNumber is raised only when a different collection instance is assigned.
                if (SetProperty(ref _promotions, value))
                {
                    OnPropertyChanged(nameof(ItemNumber));
                }
            }
        }

        public bool ShowDetails
        {
            get => _showDetails;
            set => SetProperty(ref _showDetails, value);
        }

        public int Position
        {
            get => _position;
            set
            {
                // SetProperty returns true only when the value changes, so assigning the same
                // index again raises nothing.
                if (SetProperty(ref _position, value))
                {
                    OnPropertyChanged(nameof(Image));
                    OnPropertyChanged(nameof(Name));
                    OnPropertyChanged(nameof(Promotion));
                    OnPropertyChanged(nameof(PromotionText));
                    OnPropertyChanged(nameof(Message));
                }
            }
        }

        /// <summary>
        /// Set from outside the class; ExecuteShowDetailsCommand invokes it after the details
        /// become visible.
        /// </summary>
        public System.Action ScrollToEnd;

        /// <summary>
        /// Adds or removes star columns at the end until the count matches Promotions.Count, and
        /// resets to a single column when there are no promotions. Example: with 2 columns and 5
        /// promotions it adds 3; with 5 columns and 2 promotions it removes the last 3.
        /// </summary>
        public ColumnDefinitionCollection ItemNumber
        {
            get
            {
                // The count is captured before the loops so that adding or removing columns does
                // not move the loop bound.
                var currrent = _itemNumber.Count;
                if (Promotions?.Count > 0) {
                    if (_itemNumber.Count < Promotions?.Count) {
                        for (int i = 0; i < Promotions.Count - currrent; i++) {
                            _itemNumber.Add(new ColumnDefinition() {
                                Width = new GridLength(1, GridUnitType.Star)
                            });
                        }
                    }
                    else if (_itemNumber.Count > Promotions?.Count) {
                        for (int i = 0; i < currrent - Promotions.Count; i++) {
                            _itemNumber.RemoveAt(_itemNumber.Count - 1);
                        }
                    }
                }
                else {
                    // An empty or null Promotions still leaves exactly one column.
                    _itemNumber?.Clear();
                    _itemNumber?.Add(new ColumnDefinition() {
                        Width = new GridLength(1, GridUnitType.Star)
                    });
                }

                return _itemNumber;
            }
        }


        public ICommand OnShowDetailsCommand =>
           _onShowDetailsCommand ?? (_onShowDetailsCommand =
               new Command(ExecuteShowDetailsCommand));

        public ICommand OnScrollLeftCommand =>
            _onScrollLeftCommand ?? (_onScrollLeftCommand =
                new Command(ExecuteScrollLeftCommand));

        public ICommand OnScrollRightCommand =>
            _onScrollRightCommand ?? (_onScrollRightCommand =
                new Command(ExecuteScrollRightCommand));
        #endregion

        #region Private methods

        /// <summary>
        /// Every add to Promotions also refreshes ItemNumber, so the column count follows the
        /// items.
        /// </summary>
        private void Promotions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Promotions));
            OnPropertyChanged(nameof(ItemNumber));
        }

        private async void ExecuteShowDetailsCommand(object obj)
        {
            // Toggles the flag; only the switch to visible schedules the scroll.
            ShowDetails = !ShowDetails;
            if (ShowDetails) {
                await Task.Delay(TimeSpan.FromSeconds(0.3));
                ScrollToEnd?.Invoke();
            }
        }

        private async void ExecuteScrollLeftCommand(object obj)
        {
            if(Position <= 0) {
                Position = Promotions.Count - 1;
            }
            else {
                Position--;
            }
        }

        private async void ExecuteScrollRightCommand(object obj)
        {
            // Wraps from the last index back to 0; with 3 items, index 2 becomes 0.
            if (Position >= (Promotions.Count - 1)) {
                Position = 0;

            }
            else {
                Position++;
            }
        }


        private async Task LoadDataAsync()
        {
            // The flag is reset at the end whether the load succeeded or threw, because the catch
            // does not rethrow.
            if (_loadingData) return;
            _loadingData = true;

            try {
                var response = await SessionManager.Instance.Promotions();

                if (response.IsSuccess && response.SuccessResponse != null) {
                    if (response.SuccessResponse?.Count > 0) {

                        foreach (var item in response.SuccessResponse) {
                            // Compares the existing int Id as text with the response's string Id,
                            // so repeated loads only append new promotions and leave existing ones
                            // in place.
                            if (!Promotions.Any(i => i.Id.ToString() == item.Id)) {
                                // int.Parse throws on a non-numeric Id; the catch then sets the
                                // reload flag, and the rest of the response is skipped.
                                Promotions.Add(new Model.Promotion() {
                                    Id = int.Parse(item.Id),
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

                        }
                    }
                }
                // Stores true after a failed response so that the next OnAppearing reloads; a
                // successful but empty response stores false.
                AppMobileSettings.SetSecureProperty(ReloadData, !response.IsSuccess);

                //To load the first and last image with an emptyspace
                Promotions.FirstOrDefault().ItemPadding = new Thickness(13.17, 1, 17, 1);
                // The last item gets right padding equal to the first item's 13.17 left inset.
                Promotions.LastOrDefault().ItemPadding = new Thickness(0, 1, 13.17, 1);
            }
            catch (Exception ex) {
                // Any exception, including one from parsing, marks the data for reload on the next
                // appearance.
                AppMobileSettings.SetSecureProperty(ReloadData, true);
            }
            _loadingData = false;
        }

        async void ExecuteRefreshCommand(object obj)
        {
            IsRefreshing = true;
            // Clears the guard so that a pull-to-refresh starts a new load even if a load is still
            // marked as running.
            _loadingData = false;
            await LoadDataAsync();
            // Reached after every load, because LoadDataAsync catches its own exceptions.
            IsRefreshing = false;
        }
        #endregion
    }
}
