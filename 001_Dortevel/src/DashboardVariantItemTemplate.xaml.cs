/*
 * Handles taps on a dashboard tile by reading the bound dashboard item's title and pushing the
 * matching page, animated, through the shared navigation helper. The store-location tile first
 * asks for location permission and stays on the current page if it is refused.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DashboardVariantItemTemplate : DashboardItemTemplateBase
	{
		public DashboardVariantItemTemplate ()
		{
			InitializeComponent ();
		}

        public async void OnTileTapped(object sender, EventArgs args)
        {
            // Only taps raised by this template are handled; any other sender is ignored.
            if (sender is DashboardVariantItemTemplate)
            {
                // Titles are compared exactly, accents and case included, so a title matching no
                // case leaves the current page unchanged.
                switch (((sender as DashboardVariantItemTemplate).BindingContext as Model.DashboardItem).Title)
                {
                    case "Abejas":
                        await Helpers.NavigationPageHelper.Instance.PushAsync(new Views.MyBees.MyBeesPage(), true);
                        break;
                    case "Catálogo":
                        await Helpers.NavigationPageHelper.Instance.PushAsync(new Views.Products.ProductsPage(), true);
                        break;
                    case "Promociones":
                        await Helpers.NavigationPageHelper.Instance.PushAsync(new Views.Offerts.OffertPage(), true);
                        break;
                    case "Ubicación de Tiendas":
                        var _statusLocation = await Helpers.Helper.CheckAndRequestPermissionAsync(new Xamarin.Essentials.Permissions.LocationWhenInUse());
                        // Any status other than Granted, such as Denied, shows an alert and
                        // returns before the store page is pushed.
                        if (_statusLocation != Xamarin.Essentials.PermissionStatus.Granted)
                        {
                            await Application.Current.MainPage.DisplayAlert(Resx.AppResources.RequestingLocationPermissionsTitle, Resx.AppResources.RequestingLocationPermissionsMessage, Resx.AppResources.ButtonOKText);
                            return;
                        }
                        await Helpers.NavigationPageHelper.Instance.PushAsync(new Views.Stores.StorePage(), true);
                        break;
                }
                }
        }
    }
}
