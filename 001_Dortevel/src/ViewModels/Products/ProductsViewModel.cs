/*
 * Loads the product catalogue for the stored user id and runs a star-rating pop-up over it. The
 * constructor starts LoadData, which checks connectivity, asks SessionManager for the products,
 * and sets Products and NoData from the reply; pull-to-refresh runs the same path between
 * IsRefreshing toggles. ShowPopUp fills the pop-up fields from one Product and remembers it in
 * ProductForRatingSelected. The rating command then sends that product's id with the chosen star
 * count, hides the pop-up and reloads the list. HidePopUp resets the pop-up state and is shared by
 * the rating and skip commands.
 */
using FFImageLoading.Forms;
using Dortevel.Enums;
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Services;
using Dortevel.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using ZXing;
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace Dortevel.ViewModels.Products
{
    public class ProductsViewModel : Dortevel.ViewModels.Base.BaseViewModel
    {
        private List<Product> _products;

        /// <summary>
        /// The product whose rating pop-up is open. ShowPopUp sets it, and ExecuteOnRating reads
        /// its Id when the rating is sent.
        /// </summary>
        private Product _productForRatingSelected;

        private CommandExtended _onShare;

        private CommandExtended _onSkipRating;

        private CommandExtended _onRefreshCommand;

        private ICommand _onRating;

        private int _starsRating;

        private bool _showRating;

        private bool _loadingSaveStars;

        private string _starsTitle;

        private string _starsImage;

        /// <summary>
        /// Holds the current user's existing rating while the pop-up is shown, and -1 after
        /// HidePopUp closes it.
        /// </summary>
        private int _resetRating;

        private bool _noData;

        private bool _isRefreshing;


        #region Constructors / Destructors

        /// <summary>
        /// LoadData is started without being awaited, so the constructor returns before the
        /// products arrive and Products stays null until the reply is handled.
        /// </summary>
        public ProductsViewModel()
        {
            PageName = "Catalogos";
            _starsRating = 0;
            _showRating = false;
            _loadingSaveStars = false;
            LoadData();
        }

        #endregion

        #region Getter / Setters

        public int StarsRating
        {
            get
            {
                return this._starsRating;
            }
            set
            {
                this._starsRating = value;
                base.OnPropertyChanged("StarsRating");
            }
        }

        public bool ShowRating
        {
            get
            {
                return this._showRating;
            }
            set
            {
                if (this._showRating != value)
                {
                    this._showRating = value;
                    base.OnPropertyChanged("ShowRating");
                }
            }
        }

        public bool LoadingSaveStars
        {
            get
            {
                return this._loadingSaveStars;
            }
            set
            {
                if (this._loadingSaveStars != value)
                {
                    this._loadingSaveStars = value;
                    base.OnPropertyChanged("LoadingSaveStars");
                }
            }
        }

        public string StarsTitle
        {
            get
            {
                return this._starsTitle;
            }
            set
            {
                if (this._starsTitle != value)
                {
                    this._starsTitle = value;
                    base.OnPropertyChanged("StarsTitle");
                }
            }
        }

        public string StarsImage
        {
            get
            {
                // While no image is set, the getter returns "loading" instead of null, so the
                // bound image always gets a source name.
                return this._starsImage ?? "loading";
            }
            set
            {
                if (this._starsImage != value)
                {
                    this._starsImage = value;
                    base.OnPropertyChanged("StarsImage");
                }
            }
        }

        public int ResetRating
        {
            get
            {
                return this._resetRating;
            }
            set
            {
                this._resetRating = value;
                base.OnPropertyChanged("ResetRating");
            }
        }

        public bool NoData
        {
            get
            { 
                return this._noData; 
            }
            set
            {
                this._noData = value;
                // The HUD follows IsBusy as it stands when NoData is assigned, not the value being
                // set. LoadData assigns NoData after a server reply while IsBusy is still true, so
                // those branches start the HUD.
                if (IsBusy)
                {
                    this.StartHud();
                }
                else
                {
                    this.StopHud();
                }
                base.OnPropertyChanged("NoData");
            }
        }

        public bool IsRefreshing
        {
            get
            {
                return this._isRefreshing;
            }
            set
            {

                if (this._isRefreshing != value)
                {
                    this._isRefreshing = value;
                    base.OnPropertyChanged("IsRefreshing");
                }
            }
        }

        public List<Product> Products
        {
            get
            {
                return this._products;
            }
            set
            {
                // Compares references, so assigning a newly built list always raises the change
                // even when its contents match the old one.
                if (this._products != value)
                {
                    this._products = value;
                    base.OnPropertyChanged("Products");
                }
            }
        }

        public Product ProductForRatingSelected
        {
            get
            {
                return this._productForRatingSelected;
            }
            set
            {
                if (this._productForRatingSelected != value)
                {
                    this._productForRatingSelected = value;
                    base.OnPropertyChanged("ProductForRatingSelected");
                }
            }
        }

        public CommandExtended OnShare
        {
            get
            {
                return this._onShare ?? (_onShare = new CommandExtended(this.ExecuteOnShare));
            }
        }

        public CommandExtended OnSkipRating
        {
            get
            {
                return this._onSkipRating ?? (_onSkipRating = new CommandExtended(this.ExecuteSkipRating));
            }
        }

        public CommandExtended OnRefreshCommand
        {
            get
            {
                return this._onRefreshCommand ?? (_onRefreshCommand = new CommandExtended(this.ExecuteRefreshCommand));
            }
        }

        /// <summary>
        /// The star count arrives as the int command parameter from the binding.
        /// </summary>
        public ICommand OnRating => this._onRating ?? (this._onRating = new Command<int>(this.ExecuteOnRating));

        #endregion

        #region Metodos Auxiliares

        /// <summary>
        /// When offline, shows an alert and returns with NoData true, leaving any earlier Products
        /// in place. A reply counts as data only when Item1 is true and the productos array is
        /// non-null and non-empty; the array is then copied into a new list. Every other reply sets
        /// NoData true but keeps the previous list.
        /// </summary>
        private async Task LoadData()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                NoData = true;
                await Application.Current.MainPage.DisplayAlert("Error", "No hay conexión a internet", "Ok");
                return;
            }
            this.IsBusy = true;
            // The "IdUser" setting is what is passed to GetProducts.
            string token = AppSettings.GetProperty("IdUser");
            var data = await SessionManager.Instance.GetProducts(token);
            if (data.Item1)
            {
                if (data.Item2 != null && data.Item2.productos != null && data.Item2.productos.Length > 0)
                {
                    this.Products = new List<Product>(data.Item2.productos);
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
            this.IsBusy = false;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Only on Android, the platform permission service is asked to check permissions each
            // time the page appears.
            if (Device.RuntimePlatform == Device.Android)
            {
                DependencyService.Get<IPermissionManager>().CheckPermissions(true);
            }
        }

        private async Task ExecuteRefreshCommand()
        {
            // IsRefreshing is cleared only after LoadData has finished, so the pull-to-refresh
            // spinner covers the whole reload.
            IsRefreshing = true;
            await LoadData();
            IsRefreshing = false;
        }

        /// <summary>
        /// This is async void because Command&lt;int&gt; invokes it, so every failure is handled
        /// inside the method. If no product is selected, reading ProductForRatingSelected.Id
        /// throws, and the catch shows the save-failed alert.
        /// </summary>
        private async void ExecuteOnRating(int p)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                NoData = true;
                await Application.Current.MainPage.DisplayAlert("Error", "No hay conexión a internet", "Ok");
                return;
            }
            try
            {
                this.IsBusy = true;
                // The pop-up is closed before the request is made, so it disappears while the
                // rating is being saved.
                this.HidePopUp();


                // Both the product id and the star count are sent as strings; for example, 4 stars
                // on product 12 sends "12" and "4".
                var data = await SessionManager.Instance.SetProductRating(AppSettings.GetProperty("IdUser"), $"{ProductForRatingSelected.Id}", $"{p}");
                if (data.Item1)
                {
                    StarsRating = 0;
                    this.HidePopUp();
                    this.HidePopUp();
                    // LoadData runs while IsBusy is still true and sets it false itself at its
                    // end, so the reloaded list shows the new rating.
                    await this.LoadData();
                }
                this.HidePopUp();

                this.IsBusy = false;
            }
            catch (Exception )
            {
                this.IsBusy = false;
                await Application.Current.MainPage.DisplayAlert("Error", "No se pudo guardar la calificación", "Ok");
            }
        }

        private async Task ExecuteOnShare()
        {
            await Task.Run(() =>
            {

            });
        }

        private async Task ExecuteSkipRating()
        {
            this.HidePopUp();
            await Task.Run(() =>
            {

            });
        }

        public void ShowPopUp(Product p)
        {
            // Users flagged with "IsInvite" get no rating pop-up.
            if (AppSettings.GetBoleanProperty("IsInvite"))
            {
                return;
            }
            // ResetRating and StarsRating both start from the user's existing rating converted to
            // int, so the stars open already set to that value.
            ResetRating = Convert.ToInt32(p.RatingValueCurrentUser);
            StarsRating = Convert.ToInt32(p.RatingValueCurrentUser);
            StarsImage = p?.Image;
            // The title breaks the line before the product name.
            StarsTitle = "¿Qué tal te pareció " + System.Environment.NewLine + " tu " + p.Name + "?";
            this.ProductForRatingSelected = p;
            LoadingSaveStars = false;
            this.ShowRating = true;
        }

        public void HidePopUp()
        {
            // Closing sets ResetRating to -1 and StarsRating to 0, so the next ShowPopUp always
            // starts from fresh values.
            this.ShowRating = false;
            this.ResetRating = -1;
            this.StarsRating = 0;
        }
        #endregion
    }
}
