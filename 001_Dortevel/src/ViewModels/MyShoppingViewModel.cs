/*
 * Fills the bound Shoppings collection from SessionManager.Instance.MyShopping and drives the
 * IsLoading and IsRefreshing flags. The constructor, OnAppearing and RefreshCommand all call
 * LoadDataAsync, which shares the _isLoadingData flag. Once a load starts, every later call
 * returns at once until five seconds after that load has finished.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Resx;
using Dortevel.Services.Api;
using Dortevel.ViewModels.Base;
using LanbeLia.Models;
using LanbeLia.Services;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using UXDivers.Artina.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Dortevel.ViewModels
{
    public class MyShoppingViewModel : BaseViewModel
    {
        #region Variables
        bool _isLoadingData = false;
        bool _isRefreshing = false;

        bool _isLoadOnAppearing = false;

        Command _refreshCommand;
        #endregion


        #region Constructor

        public MyShoppingViewModel()
        {
            // Starts the first load without awaiting it, so the constructor returns while the
            // request is still running.
            LoadDataAsync();
        }
        #endregion


        #region Methods (Life Cycle)


        public override async void OnAppearing()
        {
            base.OnAppearing();
            // During the five-second hold no load runs that would clear the spinner again, so it
            // is only shown when a load can start.
            if (!_isLoadingData)
                IsLoading = true;
            await LoadDataAsync();

        }


        #endregion

        #region Properties

        /// <summary>
        /// Starts true so the spinner shows before the first load completes; LoadDataAsync is where
        /// it is turned off.
        /// </summary>
        bool _isLoading = true;
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                SetProperty(ref _isLoading, value);
            }
        }
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                SetProperty(ref _isRefreshing, value);
            }
        }

        ObservableCollection<ShoppingItem> _shoppings = new ObservableCollection<ShoppingItem>();


        public ObservableCollection<ShoppingItem> Shoppings
        {
            get =>_shoppings;
            set
            {
                SetProperty(ref _shoppings, value);
            }
        }

        public Command RefreshCommand => _refreshCommand ?? (_refreshCommand = new Command(ExecuteRefreshCommand));
        #endregion


        #region Events

        void Promotions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Shoppings));
        }
        #endregion


        #region Methods

        private async void ExecuteRefreshCommand(object obj)
        {
            // If the guard is set, LoadDataAsync returns at once and the indicator is switched off
            // straight away with no new data.
            IsRefreshing = true;
            await LoadDataAsync();
            IsRefreshing = false;

        }

        private async Task LoadDataAsync()
        {
            if (_isLoadingData)
                return;

            _isLoadingData = true;

            try
            {
                // Clearing before the request means a failed, throwing or empty response leaves
                // the list empty rather than showing old items.
                Shoppings?.Clear();
                var result = await SessionManager.Instance.MyShopping();

                if (result.IsSuccess)
                {
                    // A null SuccessResponse makes the comparison false, so null and an empty list
                    // both add nothing.
                    if (result.SuccessResponse?.Count > 0)
                    {
                        foreach (var item in result.SuccessResponse)
                        {
                            // Copies fields one to one: Descripcion, Origen, Fecha, ColorHex and
                            // Puntos go to Descrption, Descrption2, DateTime, Color and Points.
                            Shoppings.Add(new ShoppingItem
                            {
                                Descrption = item.Descripcion,
                                Descrption2 = item.Origen,
                                DateTime = item.Fecha,
                                Color = item.ColorHex,
                                Points = item.Puntos
                            });
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            _isLoadOnAppearing = false;
            IsLoading = false;
            // The guard stays set after the spinner is cleared; a refresh three seconds after a
            // load finishes returns without reloading.
            await Task.Delay(TimeSpan.FromSeconds(5));
            _isLoadingData = false;

        }
        #endregion
    }
}
