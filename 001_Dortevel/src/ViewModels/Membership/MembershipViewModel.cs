/*
 * One instance carries the whole membership flow. Most pages and popups it opens (activation, pay,
 * edit card, cancel, terms) receive this same object, so entered card data, the token and the
 * cached card are shared between them. To subscribe, the terms are accepted, the card is
 * tokenized, the first month is charged, the bank's 3-D Secure page may open with
 * VerifyTransaction as the way back, and the subscription is requested. The user is treated as a
 * member only after CheckMembershipStatus confirms it. A cancellation calls the server, then
 * reloads the status so the end date can be shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Dortevel.Helpers;
using Dortevel.ViewModels.Base;
using Dortevel.Views;
using Dortevel.Views.Membership;
using LanbeLia.Model;
using LanbeLia.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dortevel.ViewModels.Membership
{
    /// <summary>
    /// View model of the membership screens: the info of an active member, the activation popup
    /// and the card entry, the payment method, the card change and the cancellation. A user counts
    /// as a member only when the server's subscription info says so (App.CheckMembershipStatus).
    /// </summary>
    public class MembershipViewModel : BaseViewModel
    {
        /// <summary>
        /// Passed in by the creator and invoked only after a successful card update.
        /// </summary>
        private readonly Action _onRefresh;
        private bool _isRefreshing;
        private bool _acceptTermsAndConditions;
        private string _cardType = "";
        private string _brandName = "";
        private string _cardNumberHide = "";
        private string _cardHolderName = "";
        private string _cardNumber = "";
        private string _expirationMonth = "";
        private string _expirationYear = "";
        private string _cvv = "";
        /// <summary>
        /// The tokenized card of the payment in progress. It has to outlive the 3-D Secure web
        /// view, because VerifyTransaction and SubscribeAsync read it; it is cleared after a failed
        /// charge and after a card update.
        /// </summary>
        private Openpay.Xamarin.Abstractions.Token _token;

        /// <summary>
        /// The saved card; null makes LoadDataAsync fetch it again.
        /// </summary>
        public MembershipCardResponse _membershipCardResponse;

        public MembershipViewModel(string pageType, Action onRefresh)
        {
            PageType = pageType;
            _onRefresh = onRefresh;

            // Every command is created once here rather than lazily, so bindings see the same
            // instances for the object's lifetime.
            OnActivateCommand = new Command(ExecuteActivateCommand);
            OnGiftsCommand = new Command(ExecuteGiftsCommand);
            OnMoreCommand = new Command(ExecuteMoreCommand);
            OnAcceptTermsAndConditionsCommand = new Command(() => AcceptTermsAndConditions = !AcceptTermsAndConditions);
            OnPayCommand = new Command(ExecutePayCommand);
            OnSendCardCommand = new Command(ExecuteSendCardCommand);
            OnPaymentMethodCommand = new Command(async () => await Shell.Current.Navigation.PushAsync(new MembershipMetodoDePagoPage()));
            OnTapCurrentCardCommand = new Command(async () => await Shell.Current.Navigation.PushAsync(new MembershipEditMetodoPage(this)));
            OnEditCardCommand = new Command(async () => await Shell.Current.Navigation.PushAsync(new MembershipPayPage(this)));
            OnShowCancelCommand = new Command(async () => await Shell.Current.Navigation.PushPopupAsync(new MembershipCancelPopupPage(this)));
            OnCancelCommand = new Command(ExecuteCancelCommand);

            CancelListBeneftis = new List<string>
            {
                "Café del día mediano, todos los días.",
                "Regalos cada 3 meses.",
            };

            // Not awaited. The first load starts here and OnAppearing starts another.
            LoadDataAsyncCommand();
        }

        /// <summary>
        /// "membresiaInfo", "metodoPago", "editMetodoPago" or "" (activation).
        /// </summary>
        public string PageType { get; set; }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        /// <summary>
        /// The server's subscription status: 1 active, 2 payment in process, 3 canceled at the end
        /// of the period, 0 none.
        /// </summary>
        public int MembershipStatus => App.MembershipSubscriptionInfo?.Status ?? 0;

        public MembershipSubscriptionInfoResponse Info => App.MembershipSubscriptionInfo;

        public bool IsCanceled => AppMobileSettings.IsUserMembershipCanceled;

        public string Name => $"{AppMobileSettings.UserName} {AppMobileSettings.UserFatherLastName}".Trim();

        public string UserEmail => AppMobileSettings.UserEmail;

        public string TarjetaDortevel => AppMobileSettings.VirtualCardNumber;

        /// <summary>
        /// The $ in the format is literal, so a charge of 99 shows as "$99.00" here and "99" in
        /// CargoMensual0.
        /// </summary>
        public string CargoMensual => Constants.CargoMensualMembresia.ToString("$0.00", CultureInfo.InvariantCulture);

        public string CargoMensual0 => Constants.CargoMensualMembresia.ToString("0", CultureInfo.InvariantCulture);

        /// <summary>
        /// FormatDate yields "" when Info or its date is missing or doesn't parse.
        /// </summary>
        public string ActiveSinceString => FormatDate(Info?.ActiveSince);

        public string NextPayDateString => FormatDate(Info?.FinishesAt);

        public List<string> CancelListBeneftis { get; }

        public bool AcceptTermsAndConditions
        {
            get { return _acceptTermsAndConditions; }
            set { SetProperty(ref _acceptTermsAndConditions, value); }
        }

        public string CardType
        {
            get { return _cardType; }
            set { SetProperty(ref _cardType, value); }
        }

        public string BrandName
        {
            get { return _brandName; }
            set { SetProperty(ref _brandName, value); }
        }

        public string CardNumberHide
        {
            get { return _cardNumberHide; }
            set { SetProperty(ref _cardNumberHide, value); }
        }

        public string CardHolderName
        {
            get { return _cardHolderName; }
            set { SetProperty(ref _cardHolderName, value); }
        }

        public string CardNumber
        {
            get { return _cardNumber; }
            set { SetProperty(ref _cardNumber, value); }
        }

        public string ExpirationMonth
        {
            get { return _expirationMonth; }
            set { SetProperty(ref _expirationMonth, value); }
        }

        public string ExpirationYear
        {
            get { return _expirationYear; }
            set { SetProperty(ref _expirationYear, value); }
        }

        public string Cvv
        {
            get { return _cvv; }
            set { SetProperty(ref _cvv, value); }
        }

        public Command OnActivateCommand { get; }
        public Command OnGiftsCommand { get; }
        public Command OnMoreCommand { get; }
        public Command OnAcceptTermsAndConditionsCommand { get; }
        public Command OnPayCommand { get; }
        public Command OnSendCardCommand { get; }
        public Command OnPaymentMethodCommand { get; }
        public Command OnTapCurrentCardCommand { get; }
        public Command OnEditCardCommand { get; }
        public Command OnShowCancelCommand { get; }
        public Command OnCancelCommand { get; }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Status and profile are read again on each appearance. The card fetch is skipped
            // while _membershipCardResponse is cached.
            LoadDataAsyncCommand();
        }

        /// <summary>
        /// An async void wrapper, so the constructor and OnAppearing can start the load without
        /// awaiting it.
        /// </summary>
        public async void LoadDataAsyncCommand()
        {
            await LoadDataAsync(true);
        }

        /// <summary>
        /// Reads the subscription status again, the member's name from the profile when it is not
        /// stored and, on the payment method pages, the saved card unless it is cached.
        /// </summary>
        public async Task LoadDataAsync(bool showLoading)
        {
            if (showLoading)
                IsLoading = true;
            try
            {
                // When offline the load returns here, and the finally block still clears
                // IsLoading.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return;

                await App.CheckMembershipStatus();
                // CheckMembershipStatus updates the shared App and AppMobileSettings state that
                // these computed properties read, so each change is raised by hand.
                OnPropertyChanged(nameof(MembershipStatus));
                OnPropertyChanged(nameof(Info));
                OnPropertyChanged(nameof(IsCanceled));
                OnPropertyChanged(nameof(ActiveSinceString));
                OnPropertyChanged(nameof(NextPayDateString));

                // Name is the trimmed join of both stored parts, so it is empty only when both are
                // empty or null.
                if (string.IsNullOrEmpty(Name))
                {
                    var profile = await SessionManager.Instance.Profile();
                    if (profile.IsSuccess)
                    {
                        AppMobileSettings.UserName = profile.SuccessResponse?.Nombre;
                        AppMobileSettings.UserFatherLastName = profile.SuccessResponse?.ApellidoPaterno;
                        OnPropertyChanged(nameof(Name));
                    }
                }

                // The card is fetched only on the two payment-method pages, and once per instance.
                // A success with no card calls SetCard(null), which clears the fields and keeps
                // the cache null, so the next load asks again.
                if ((PageType == "metodoPago" || PageType == "editMetodoPago") && _membershipCardResponse == null)
                {
                    var response = await SessionManager.Instance.GetOpenPayUserCard(AppMobileSettings.UserId);
                    if (response?.IsSuccess == true)
                        SetCard(response.SuccessResponse);
                }
            }
            catch (Exception) { }
            finally
            {
                if (showLoading)
                    IsLoading = false;
            }
        }

        /// <summary>
        /// The bank's 3-D Secure check is done: the subscription is requested with the card of
        /// this payment.
        /// </summary>
        public async Task VerifyTransaction(string transactionId)
        {
            // The token must come from ExecuteSendCardCommand on this same instance; without it,
            // or without a transaction id, only an error is shown.
            if (string.IsNullOrWhiteSpace(transactionId) || _token == null)
            {
                await ShowError("No se pudo verificar el pago con tu banco, intenta de nuevo.");
                return;
            }
            // SubscribeAsync clears IsLoading on each of its paths.
            IsLoading = true;
            await SubscribeAsync();
        }

        private void SetCard(MembershipCardResponse card)
        {
            _membershipCardResponse = card;
            CardType = card?.Brand ?? "";
            // A brand such as "american_express" shows as "AMERICAN EXPRESS".
            BrandName = (card?.Brand ?? "").Replace("_", " ").ToUpperInvariant();
            var number = card?.CardNumber ?? "";
            // Only the last four digits are kept, so a number ending in 4321 shows as "**** ****
            // **** 4321". A number shorter than four characters shows as "".
            CardNumberHide = number.Length >= 4 ? "**** **** **** " + number.Substring(number.Length - 4) : "";
        }

        private async void ExecuteActivateCommand()
        {
            await Shell.Current.Navigation.PushPopupAsync(new MembershipActivatePopupPage(this));
        }

        private async void ExecuteGiftsCommand()
        {
            await Shell.Current.Navigation.PushPopupAsync(new MembershipGiftsPopupPage());
        }

        private async void ExecuteMoreCommand()
        {
            await Shell.Current.Navigation.PushAsync(new MembershipTermsAndConditionsPage(ConfigTextType.Terms, this));
        }

        private async void ExecutePayCommand()
        {
            if (!AcceptTermsAndConditions)
            {
                await Application.Current.MainPage.DisplayAlert("Mensaje", "Debes aceptar los términos y condiciones y el aviso de privacidad", "Ok");
                return;
            }

            // The top popup is closed before the pay page is pushed, so the page isn't covered.
            await Shell.Current.Navigation.PopPopupAsync();
            await Shell.Current.Navigation.PushAsync(new MembershipPayPage(this));
        }

        /// <summary>
        /// Tokenizes the card with the payment provider, then either replaces the saved card
        /// (editMetodoPago) or charges the first month and requests the subscription.
        /// </summary>
        private async void ExecuteSendCardCommand()
        {
            // IsLoading also guards against re-entry. It is set before tokenizing and cleared on
            // each exit path, or by SubscribeAsync.
            if (IsLoading)
                return;

            // Only presence is checked here; whether the card data is valid is left to the
            // provider's tokenization.
            if (string.IsNullOrWhiteSpace(CardHolderName) || string.IsNullOrWhiteSpace(CardNumber) ||
                string.IsNullOrWhiteSpace(ExpirationMonth) || string.IsNullOrWhiteSpace(ExpirationYear) ||
                string.IsNullOrWhiteSpace(Cvv))
            {
                await Application.Current.MainPage.DisplayAlert("Mensaje", "Completa los datos de tu tarjeta", "Ok");
                return;
            }

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Application.Current.MainPage.DisplayAlert("Mensaje", "No hay conexión a internet", "Ok");
                return;
            }

            IsLoading = true;
            try
            {
                // Spaces are removed from the card number, so "4000 1234" is sent as "40001234". A
                // throw is handled like a null token below.
                _token = await SessionManager.Instance.CreateTokenFromCard(new Card
                {
                    HolderName = CardHolderName.Trim(),
                    CardNumber = CardNumber.Replace(" ", ""),
                    ExpirationMonth = ExpirationMonth.Trim(),
                    ExpirationYear = ExpirationYear.Trim(),
                    Cvv2 = Cvv.Trim()
                });
            }
            catch (Exception)
            {
                _token = null;
            }

            if (_token == null)
            {
                IsLoading = false;
                await ShowError("No se pudo validar tu tarjeta, revisa los datos e intenta de nuevo.");
                return;
            }

            // The edit path only replaces the saved card; nothing is charged and no subscription
            // is requested.
            if (PageType == "editMetodoPago")
            {
                var update = await SessionManager.Instance.UpdateOpenPayCard(AppMobileSettings.UserId, _token.Id, _token.Card?.BankName, _token.Card?.Brand, _token.Card?.CardNumber, _token.Card?.Type, AppMobileSettings.OpenPayDeviceSessionId);
                IsLoading = false;
                if (update?.IsSuccess != true)
                {
                    await ShowError(update?.ErrorResponse?.Message);
                    return;
                }
                SetCard(update.SuccessResponse);
                // The entered card data and the token are cleared once the provider has the new
                // card.
                CardHolderName = CardNumber = ExpirationMonth = ExpirationYear = Cvv = "";
                _token = null;
                _onRefresh?.Invoke();
                await Application.Current.MainPage.DisplayAlert("Membresía", "Tu método de pago fue actualizado", "Ok");
                await Shell.Current.Navigation.PopAsync();
                return;
            }

            // The first month is charged with the same token. On failure the token is dropped, and
            // a retry tokenizes again.
            var charge = await SessionManager.Instance.ChargeOpenPay(AppMobileSettings.UserId, _token.Id, _token.Card?.BankName, _token.Card?.Brand, _token.Card?.CardNumber, _token.Card?.Type, AppMobileSettings.OpenPayDeviceSessionId);
            if (charge?.IsSuccess != true)
            {
                _token = null;
                IsLoading = false;
                await ShowError(charge?.ErrorResponse?.Message);
                return;
            }

            // The bank asks for its 3-D Secure check; App.Load3DSecureRedirect brings the user
            // back to VerifyTransaction.
            if (!string.IsNullOrWhiteSpace(charge.SuccessResponse?.Url))
            {
                IsLoading = false;
                // This class sets the flag before opening the web view and never clears it.
                AppMobileSettings.IsBrowserOpen = true;
                await Shell.Current.Navigation.PushAsync(new WebViewPage(charge.SuccessResponse.Url));
                return;
            }

            // With no bank check, the subscription is requested at once; IsLoading is still true
            // and SubscribeAsync clears it.
            await SubscribeAsync();
        }

        /// <summary>
        /// Requests the subscription with the tokenized card; the user counts as a member only when
        /// the server's subscription info then says so. Clears IsLoading.
        /// </summary>
        private async Task SubscribeAsync()
        {
            var response = await SessionManager.Instance.RegisterOpenPaySubscription(AppMobileSettings.UserId, _token.Id, _token.Card?.BankName, _token.Card?.Brand, _token.Card?.CardNumber, _token.Card?.Type, AppMobileSettings.OpenPayDeviceSessionId);
            // Membership state is re-read only when the server accepted the subscription.
            if (response?.IsSuccess == true)
                await App.CheckMembershipStatus();
            IsLoading = false;
            if (response?.IsSuccess != true)
            {
                await ShowError(response?.ErrorResponse?.Message);
                return;
            }

            // The server accepted the subscription but the status isn't active yet, so the generic
            // payment error is shown.
            if (!AppMobileSettings.IsUserMembershipActive)
            {
                await ShowError(null);
                return;
            }

            await Application.Current.MainPage.DisplayAlert("Membresía", "¡Tu membresía está activa!", "Ok");
            // The stack is reset to its root without animation before MembershipPage is pushed, so
            // going back skips the payment pages.
            await Shell.Current.Navigation.PopToRootAsync(false);
            await Shell.Current.Navigation.PushAsync(new MembershipPage());
        }

        private async void ExecuteCancelCommand()
        {
            if (IsLoading)
                return;
            IsLoading = true;
            var response = await SessionManager.Instance.CancelOpenPaySubscription(AppMobileSettings.UserId);
            IsLoading = false;
            // The cancel popup closes whether or not the server accepted, before any message.
            await Shell.Current.Navigation.PopPopupAsync();
            if (response?.IsSuccess != true)
            {
                await ShowError(response?.ErrorResponse?.Message ?? "No se pudo cancelar tu membresía, intenta más tarde.");
                return;
            }

            // The status is reloaded without the spinner, so the message shows the new FinishesAt.
            await LoadDataAsync(false);
            await Application.Current.MainPage.DisplayAlert("Membresía", $"Tu membresía fue cancelada. Seguirá activa hasta el {NextPayDateString}", "Ok");
        }

        private static Task ShowError(string message)
        {
            // A null or blank message falls back to the generic payment error, which covers server
            // errors that come without text.
            return Application.Current.MainPage.DisplayAlert("Error", string.IsNullOrWhiteSpace(message) ? "Lo sentimos, no se pudo procesar tu pago" : message, "Ok");
        }

        private static string FormatDate(string value)
        {
            // A null or unparseable value gives "". The "/" in the output is the current culture's
            // date separator.
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date.ToString("dd/MM/yyyy") : "";
        }
    }
}
