/*
 * Hosts the home tab page. The constructor sets up the list templates and a HomeViewModel, and
 * forwards its ScanAction event to the page's scan handler. On every appearance it logs an
 * analytics event, refreshes the badge and the view model, then pushes one page if a one-shot flag
 * is pending. Otherwise it asks for location permission and alerts once if it is not granted.
 */
using System;
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Resx;
using Dortevel.Services;
using Dortevel.ViewModels.Home;
using Dortevel.Views.Base;
using Dortevel.Views.Login;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Dortevel.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : BasePage
    {
        /// <summary>
        /// Set after the location alert is shown, so later appearances of this page instance skip
        /// the permission request entirely.
        /// </summary>
        bool AlredyDiplayMessage;
        public HomePage() : base(true)
        {
            App.TabSelected = Tabs.Home;
            InitializeComponent();
            promotionsList.ItemTemplate = CreatePromotionTemplate();
            storesList.ItemTemplate = LoadDataTemplate();
            BindingContext = new HomeViewModel();
            (BindingContext as HomeViewModel).ScanAction += Handle_ScanAction;
        }

        private void Handle_ScanAction()
        {
            // Reuses the page's tap handler with null sender and arguments.
            OnScanTapped(null, null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected async override void OnAppearing()
        {
            FacebookManager.Instance.LogEvent("Pantalla-Home");
            App.TabSelected = Tabs.Home;
            base.OnAppearing();
            IconNotificationBadge(AppSettings.GetIntegerProperty("IconNotificationBadge"));
            (BindingContext as HomeViewModel)?.OnAppearing();

            if (AppSettings.GetBoleanProperty("ResetPassword"))
            {
                // Cleared before navigating so that returning to this page does not push the same
                // page again.
                AppSettings.SetBoleanProperty("ResetPassword", false);
                await Shell.Current.Navigation.PushAsync(new CodeChangePasswordPage(), true);
                return;
            }

            if (AppSettings.GetBoleanProperty("ShowStores"))
            {
                AppSettings.SetBoleanProperty("ShowStores", false);
                await Shell.Current.Navigation.PushAsync(new StoresPage(), true);
                return;
            }

            if (AlredyDiplayMessage)
                return;


            if (await Helper.CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse()) != PermissionStatus.Granted 
                && !AlredyDiplayMessage)
            {
                AlredyDiplayMessage = true;
                await Application.Current.MainPage.DisplayAlert(AppResources.RequestingLocationPermissionsTitle,
                          AppResources.RequestingLocationPermissionsMessage, AppResources.ButtonOKText);
            }
        }
    }
}
