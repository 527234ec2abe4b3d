/*
 * Shows the stores tab. A navigation query value "id" replaces the default view model, which has
 * an empty id, with one built for that store. Each time the page appears, it marks the stores tab
 * as selected, refreshes the view model and logs a screen event.
 */
using System;
using Dortevel.Controls;
using Dortevel.Model;
using Dortevel.Services;
using Dortevel.ViewModels.Stores;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;


namespace Dortevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(StoreId), "id")]
    public partial class StoresPage : ContentPage
    {
        string _storeId = "";
        public StoresPage()
        {
            App.TabSelected = Tabs.Stores;
            InitializeComponent();
            BindingContext = new StoresViewModel("");
        }

        protected override void OnAppearing()
        {
            // This is repeated here because the constructor runs only once per page instance,
            // while appearing can happen many times.
            App.TabSelected = Tabs.Stores;
            base.OnAppearing();
            (BindingContext as StoresViewModel).OnAppearing();

            FacebookManager.Instance.LogEvent("Pantalla-Tiendas");
        }

        public string StoreId
        {
            set
            {
                // Query values arrive escaped, so they are unescaped first, and a null value
                // becomes the same empty id the constructor uses.
                var decoded = Uri.UnescapeDataString(value ?? "");//resolvemos / y _
                BindingContext = new StoresViewModel(decoded);
            }
        }
    }
}
