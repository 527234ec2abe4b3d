/*
 * A base content page that adds a notification toolbar button, plus a QR scan button on Android.
 * It forwards appearing, disappearing and back-button events to a BaseViewModel binding context.
 * While IsBusy is true it shows a modal loading page. Navigation to notifications is guarded by a
 * flag that is cleared on push and set again on each appearance. The QR flow checks camera
 * permission and opens a scanner limited to QR codes. The first result it handles opens a web page
 * for http or https links and shows an alert for anything else.
 */
using System;
using System.Threading.Tasks;
using Dortevel.Controls;
using Dortevel.Helpers;
using Dortevel.Interfaces;
using Dortevel.ViewModels.Base;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace Dortevel.Views.Base
{
    public class BasePage : ContentPage
    {
        /// <summary>
        /// Cleared when the notifications list is pushed and set again in OnAppearing, so taps are
        /// ignored until this page shows again.
        /// </summary>
        private bool _canNavigateToNotificatio;
        private bool _fromMenu;

        private bool _isBusy;
        private CommandExtended _showNotification;

        /// <summary>
        /// frommenu decides whether the back button reopens the menu instead of going back (see
        /// OnBackButtonPressed).
        /// </summary>
        public BasePage(bool frommenu = true)
        {
            FromMenu = frommenu;
            this.SetBinding(TitleProperty, "Title");

            NavigationPage.SetBackButtonTitle(this, "Regresar");

            _canNavigateToNotificatio = true;
            // The item's own action is empty; its Clicked handler below sends taps to
            // ShowNotification.
            IconBadge = new ExtendedToolbarItem("news", "NotificationIcon", () => { }, ToolbarItemOrder.Primary, 0)
            {
                BadgeColor = Color.Red,
                BadgeTextColor = Color.White
            };

            IconBadge.Clicked += (sender, e) => { ShowNotification.Execute(null); };

            // The scan button is added only on Android, ahead of the notification button in
            // ToolbarItems.
            if (Device.RuntimePlatform == Device.Android)
            {
                IconSeguimiento = new ToolbarItem("", "qrIcon", () => { }, ToolbarItemOrder.Primary, 0);
                IconSeguimiento.Clicked += async (b, c) =>
                {

                    await ExecuteScanCommand();
                };
                ToolbarItems.Add(IconSeguimiento);
            }
            ToolbarItems.Add(IconBadge);
        }


        /// <summary>
        ///     Para validar si el previos se viene de menu.
        /// </summary>
        public bool FromMenu
        {
            get => _fromMenu;
            set
            {
                if (_fromMenu != value)
                {
                    _fromMenu = value;
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Runs the view model's handler when the context is a BaseViewModel and the base
            // handler otherwise. The result of either is discarded, so only FromMenu decides the
            // return value.
            if (!(BindingContext is BaseViewModel vm)) base.OnBackButtonPressed();
            else vm.OnBackButtonPressed();

            // Returning true consumes the back press after opening the menu; returning false lets
            // the platform go back.
            if (FromMenu)
            {
                NavigationPageHelper.OpenMenu();
                return true;
            }

            return false;
        }

        public CommandExtended ShowNotification
        {
            // Created on first read and reused afterwards.
            get { return _showNotification ?? (_showNotification = new CommandExtended(ExecuteShowNotification)); }
        }

        private async Task ExecuteShowNotification()
        {
            if (!_canNavigateToNotificatio)
            {
                return;
            }

            // Cleared before the await, so a second tap that arrives during the push returns early
            // instead of pushing another list page.
            _canNavigateToNotificatio = false;
            await NavigationPageHelper.Instance.PushAsync(new Notifications.NotificationsListPage(false));
        }

        private string _screenName;

        public string ScreenName
        {
            get => _screenName;
            set
            {
                if (_screenName != value)
                {
                    _screenName = value;
                }
            }
        }

        protected override void OnAppearing()
        {
            Title = "";
            base.OnAppearing();

            (BindingContext as BaseViewModel)?.OnAppearing();

            NavigationPage.SetBackButtonTitle(this, "Regresar");
            // Re-enabling here lets the button work again after returning from the notifications
            // list.
            _canNavigateToNotificatio = true;
        }


        protected override void OnDisappearing()
        {
            Title = "";
            base.OnDisappearing();

            (BindingContext as BaseViewModel)?.OnDisappearing();
        }

        /// <summary>
        ///     Mostramos el indicador del numero de notificaciones
        /// </summary>
        /// <param name="value">Numero de nuevas notificaciones</param>
        public void IconNotificationBadge(int value = 0)
        {
            // Guests get no badge. The count is applied only while a member is signed in.
            if (!AppMobileSettings.IsLogin)
            {
                return;
            }

            // The count is stored on the item and passed as text to the platform badge service, so
            // 3 is shown as "3". The default of 0 is applied as well.
            IconBadge.BadgeCount = value;
            DependencyService.Get<IToolbarItemBadgeService>()
                .SetBadge(this, IconBadge, $"{IconBadge.BadgeCount}", Color.Red, Color.White);
        }
        /// <summary>
        ///     Para saber si esta cargando datos.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                // Only a real change starts or stops the loading page, so setting true twice
                // pushes one modal.
                if (_isBusy != value)
                {
                    _isBusy = value;
                    if (IsBusy)
                    {
                        StartHud();
                    }
                    else
                    {
                        StopHud();
                    }
                }
            }
        }

        private ToolbarItem IconSeguimiento;


        private Page _loadingBox;
        /// <summary>
        /// Reuses the held loading page if there is one. Every call pushes it modally, and IsBusy
        /// calls this only on a change from false to true.
        /// </summary>
        public async void StartHud()

        {


            if (_loadingBox == null)
            {
                _loadingBox = new Dortevel.Views.LoadingPage();


            }
            await NavigationPageHelper.Instance.PushModalAsync(_loadingBox);

        }

        ExtendedToolbarItem IconBadge;
        /// <summary>
        /// Pops the loading page on the main thread through its own Navigation and then drops the
        /// reference, so the next StartHud builds a fresh page. Exceptions are written to the
        /// console instead of being thrown.
        /// </summary>
        public async void StopHud()
        {

            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        // Nothing to close when no loading page is held.
                        if (_loadingBox == null)
                        {
                            return;

                        }

                        await _loadingBox.Navigation.PopModalAsync();

                        _loadingBox = null;

                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.ToString());
                    }
                });
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());


            }


        }


        #region QA
        /// <summary>
        /// Set when a scan starts and cleared by the first result that gets handled, so later
        /// results from the same scanner are ignored.
        /// </summary>
        bool scanOpen;

        /// <summary>
        /// The current scanner page; URL results pop it through its own Navigation.
        /// </summary>
        ZXingScannerPage scanPage;


        public async void OnScanTapped(object sender, EventArgs args)
        {
            await ExecuteScanCommand();

        }


        async Task ExecuteScanCommand(int trys = 0)
        {
            scanOpen = true;
            try
            {
                #region Permissions

                // Asks the user only when the current camera status is not Granted.
                var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>();


                }
                #endregion

                if (status == PermissionStatus.Granted)
                {
                    scanPage = new ZXingScannerPage();

                    // Decodes QR codes only, with TryHarder on and auto-rotation off.
                    var options = new MobileBarcodeScanningOptions
                    {

                        AutoRotate = false,
                        TryHarder = true,
                        PossibleFormats = new System.Collections.Generic.List<ZXing.BarcodeFormat> { ZXing.BarcodeFormat.QR_CODE }
                    };

                    scanPage = new ZXingScannerPage(options)
                    {
                        DefaultOverlayTopText = "Align the barcode within the frame",

                        DefaultOverlayBottomText = "Ok",
                        DefaultOverlayShowFlashButton = true

                    };


                    scanPage.OnScanResult += ScanPage_OnScanResult;

                    // The scanner gets its own notification button, wired to the same
                    // ShowNotification command.
                    var phtlh = new ExtendedToolbarItem("Chat", "NotificationIcon", () => { }, ToolbarItemOrder.Primary, 0) { BadgeColor = Color.Red, BadgeTextColor = Color.White };
                    phtlh.Clicked += (sender, e) => { ShowNotification.Execute(null); };

                    scanPage.ToolbarItems.Add(phtlh);

                    await NavigationPageHelper.Instance.PushAsync(scanPage, false);
                }
                else
                {




                    // trys counts attempts. The first denial calls this again with 1 to ask once
                    // more, and a second denial shows the unavailable alert.
                    if (trys == 1)
                    {

                        Device.BeginInvokeOnMainThread(async () =>
                       {
                           await Application.Current.MainPage.DisplayAlert("Dortevel", "Lector QA no disponible por el momento", "Ok");

                       });
                    }
                    else
                    {
                        ExecuteScanCommand(1);
                    }
                }



            }
            catch (Exception ex)
            {
                // Any exception from the permission check or from navigation shows the same
                // unavailable alert.
                Device.BeginInvokeOnMainThread(async () =>
               {
                   await Application.Current.MainPage.DisplayAlert("Dortevel", "Lector QA no disponible por el momento", "Ok");

               });
            }
        }



        private void ScanPage_OnScanResult(ZXing.Result result)
        {

            // Handling runs on the main thread because it navigates and shows alerts.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // A null result gives null text, which fails the URL check below and leads to the
                // invalid-QR alert.
                string evento = result?.Text;
                try
                {
                    // A result that arrives while the loading page is up is dropped without
                    // clearing scanOpen, so a later result can still be handled.
                    if (IsBusy)
                    {
                        return;
                    }

                    // Only the first result of each opened scanner is handled.
                    if (!scanOpen)
                    {
                        return;
                    }
                    scanOpen = false;



                    // Only absolute http or https links count; a mailto link or plain text, for
                    // example, takes the invalid branch.
                    bool isUrl = Uri.TryCreate(evento, UriKind.Absolute, out var uriResult) &&
                    (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
                    Console.WriteLine(evento);


                    if (isUrl)
                    {
                        // The scanner is popped first so going back from the web page skips it. The pop
                        // is awaited on the scanner's own stack, so the push cannot land before it.
                        await scanPage.Navigation.PopAsync(true);
                        await NavigationPageHelper.Instance.PushAsync(new WebViewPage(evento, false, false));
                        return;
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                       {
                           await Application.Current.MainPage.DisplayAlert("Dortevel", "Este QR no es valido por el momento", "Ok");

                       });
                    }

                    // For a non-URL code the alert is queued first, then IsBusy is cleared and the
                    // top page of the helper's stack is popped.
                    IsBusy = false;

                    await NavigationPageHelper.Instance.PopAsync(true);





                }
                catch (Exception ex)
                {
                    // Failures in handling a result are only logged.
                    Console.WriteLine(ex);
                }
            });
        }




        #endregion

    }
}
