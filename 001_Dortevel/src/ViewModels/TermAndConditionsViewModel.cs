/*
 * Supplies terms-and-conditions content to a page in two forms: SourceFile, a local HTML path
 * resolved through the IBaseUrl dependency service, and Text, loaded from the remote app
 * configuration. Without internet it uses the cached Tycos1 setting or an offline message. After a
 * successful response it refreshes the cached terms, privacy notice and membership-card flag in
 * AppMobileSettings. Whatever happens, Text ends non-blank and IsLoading ends false.
 */
using System;
using System.Linq;
using Dortevel.Helpers;
using Dortevel.Services;
using Dortevel.Views;
using LanbeLia.Services;
using SessionManager = LanbeLia.Services.SessionManager;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dortevel.ViewModels
{
    public class TermAndConditionsViewModel : Base.BaseViewModel
    {
        /// <summary>
        /// Name passed to IBaseUrl.Get to resolve the bundled HTML file.
        /// </summary>
        private const string _fileName = "termandconditions.html";
        private bool _showHtml;
        public Command OnBackButtonPressed { get; }

        private bool _showTab = true;
        private string _source = "";
        private string _texto = "";
        /// <summary>
        /// Starts true so the page shows loading before LoadData sets it.
        /// </summary>
        private bool _isLoading = true;

        public TermAndConditionsViewModel(bool showHtml = false)
        {
            ShowHtml = showHtml;
            // Shown for logged-in or guest users; the second constructor lets the caller decide
            // instead.
            ShowTab = (AppMobileSettings.IsLogin || AppMobileSettings.IsGuestUser);
            OnBackButtonPressed = new Command(ExecuteBackButtonPressed);
            // LoadData is async void and not awaited, so the constructor returns while Text is
            // still loading.
            LoadLocalWebSite();
            LoadData();
        }

        public TermAndConditionsViewModel(bool showTab, bool showHtml = false)
        {
            ShowHtml = showHtml;
            ShowTab = showTab;
            OnBackButtonPressed = new Command(ExecuteBackButtonPressed);
            LoadLocalWebSite();
            LoadData();
        }

        public bool ShowTab
        {
            get => _showTab;
            set => SetProperty(ref _showTab, value);
        }

        public string SourceFile
        {
            get => _source;
            set => SetProperty(ref _source, value);
        }
        public bool ShowHtml
        {
            get => _showHtml;
            set => SetProperty(ref _showHtml, value);
        }
        public string Text
        {
            get => _texto;
            set => SetProperty(ref _texto, value);
        }
        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        private async void ExecuteBackButtonPressed(object obj)
        {
            // Pops modally when a TermAndConditionsPage is on the modal stack, and pops the normal
            // navigation stack otherwise.
            if (Shell.Current.Navigation.ModalStack.Any(p => p is TermAndConditionsPage))
            {
                await Shell.Current.Navigation.PopModalAsync(true);
            }
            else
            {
                await Shell.Current.Navigation.PopAsync(true);
            }
        }

        private async void LoadData()
        {


            IsLoading = true;
            try
            {
                if (Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
                {
                    if (string.IsNullOrWhiteSpace(AppMobileSettings.Tycos1))
                    {
                        Text = "No hay acceso a internet";
                    }
                    else
                    {
                        Text = AppMobileSettings.Tycos1;
                    }
                    // Throwing skips the request; the empty catch swallows it, and the offline
                    // text set above is kept.
                    throw new Exception("No intenet");
                }
                var response = await SessionManager.Instance.GetAppConfig();

                if (response.IsSuccess)
                {
                    // Each value is looked up by its Codigo; a missing code or a null response
                    // yields null.
                    var tycos1 = response.SuccessResponse?.FirstOrDefault(i => i.Codigo == "TYCOS1")?.Texto;
                    var tycos2 = response.SuccessResponse?.FirstOrDefault(i => i.Codigo == "TYCOS2")?.Texto;
                    var avisoPrivacidad = response.SuccessResponse?.FirstOrDefault(i => i.Codigo == "AP")?.Texto;
                    var showMembershipCard = response.SuccessResponse?.FirstOrDefault(i => i.Codigo == "BOTON1")?.Mostrar;
                    
                    // A missing BOTON1 entry or a null Mostrar turns the membership card off.
                    AppMobileSettings.ShowMembership = showMembershipCard ?? false;
                    // Blank values do not overwrite the cached copies, so earlier content survives
                    // an incomplete response.
                    if (!string.IsNullOrWhiteSpace(tycos1))
                    {
                        AppMobileSettings.Tycos1 = tycos1;
                    }
                    if (!string.IsNullOrWhiteSpace(tycos2))
                    {
                        AppMobileSettings.Tycos2 = tycos2;
                    }
                    if (!string.IsNullOrWhiteSpace(avisoPrivacidad))
                    {
                        AppMobileSettings.AvisoPrivacidad = avisoPrivacidad;
                    }
                    
                    // Read from the cache, which now holds the new TYCOS1 if one came back, or
                    // else the older cached copy.
                    Text = AppMobileSettings.Tycos1;
                }
                
            }
            catch
            {
            }
            finally
            {
                // A failed response, a swallowed exception or a blank cache all leave Text blank
                // here, and each of them gets this fallback message.
                if (string.IsNullOrWhiteSpace(Text))
                {
                    Text = "No se pudo obtener los términos y condiciones, por favor intentelo más tarde";
                }
                IsLoading = false;
            }
        }
        private void LoadLocalWebSite()
        {
            try
            {
                // If the service is missing, ?. gives null; an exception from Get leaves
                // SourceFile at its empty default.
                SourceFile = DependencyService.Get<IBaseUrl>()?.Get(_fileName);
            }
            catch (Exception ex)
            {

            }
        }
    }
}
