/*
 * Backs a page that shows either the membership terms or the privacy notice. The constructor picks
 * a local HTML file name from the text type, resolves it to `SourceFile` through a platform
 * service, and starts `LoadData` without awaiting it. `LoadData` takes the text from the app
 * config when online, or from values cached in `AppMobileSettings` when offline. The back command
 * closes the page and can reopen the activation popup.
 */
using Dortevel.Helpers;
using Dortevel.Model.Api;
using Dortevel.ViewModels.Base;
using Dortevel.Views.Membership;
using LanbeLia.Model;
using LanbeLia.Services;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dortevel.ViewModels.Membership
{
    public class MembershipTermsAndConditionsViewModel : BaseViewModel
    {
        /// <summary>
        /// When true, closing the page pushes a new `MembershipActivatePopupPage` built with
        /// `_viewModel`, which may be null.
        /// </summary>
        private bool _fromPopup;
        private MembershipViewModel _viewModel;
        private ConfigTextType _type;

        private string _source = "";
        private string _htmlFile = "";
        private string _text = "";

        private bool _isLoading = true;

        public MembershipTermsAndConditionsViewModel(ConfigTextType type, MembershipViewModel viewModel = null, bool fromPopup = false)
        {
            _type = type;
            // Only `Terms` selects the terms file; every other type falls through to the privacy
            // file.
            this._htmlFile = this._type == ConfigTextType.Terms ? "terminos_membresia.html" : "aviso_membresia.html";
            this._viewModel = viewModel;
            this._fromPopup = fromPopup;
            this.OnBackButtonPressed = new Command(this.ExecuteBackButtonPressed);
            // `Title` depends only on `_type`, which is fixed here, so this single notification is
            // enough.
            this.OnPropertyChanged("Title");
            this.LoadLocalWebSite();
            // `LoadData` is async void, so the constructor can return while `Text` and `IsLoading`
            // are still changing.
            this.LoadData();
        }

        public string Title => this._type == ConfigTextType.Terms ? "TÉRMINOS Y CONDICIONES" : "AVISO DE PRIVACIDAD";

        public string SourceFile
        {
            get
            {
                return (this._source);
            }
            set
            {
                this.SetProperty<string>(ref this._source, value, nameof(this.SourceFile));
            }
        }

        public string Text
        {
            get
            {
                return (this._text);
            }
            set
            {
                this.SetProperty<string>(ref this._text, value, nameof(this.Text));
            }
        }

        public bool IsLoading
        {
            get
            {
                return (this._isLoading);
            }
            set
            {
                this.SetProperty<bool>(ref this._isLoading, value, nameof(this.IsLoading));
            }
        }

        public bool ShowHtml => false;

        public ICommand OnBackButtonPressed { get; }

        private async void ExecuteBackButtonPressed(object obj)
        {
            // The page may have been shown modally or pushed onto the navigation stack; this check
            // picks the matching pop.
            if (Shell.Current.Navigation.ModalStack.Any(p => p is MembershipTermsAndConditionsPage))
            {
                await Shell.Current.Navigation.PopModalAsync();
            }
            else
            {
                await Shell.Current.Navigation.PopAsync();
            }

            if (_fromPopup)
            {
                await Shell.Current.Navigation.PushPopupAsync(new MembershipActivatePopupPage(_viewModel));
            }
        }

        private void LoadLocalWebSite()
        {
            try
            {
                var baseUrl = DependencyService.Get<Services.IBaseUrl>();
                // If no `IBaseUrl` implementation is registered, `SourceFile` becomes null. Any
                // exception the service throws is swallowed, and `SourceFile` keeps its previous
                // value.
                this.SourceFile = baseUrl != null ? baseUrl.Get(this._htmlFile) : null;
            }
            catch (Exception ex)
            { }
        }

        private async void LoadData()
        {
            this.IsLoading = true;

            try
            {
                // Offline, the cached text is shown if present, otherwise a no-internet message.
                // The throw then skips the config request and goes straight to `finally`.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    switch (_type)
                    {
                        case ConfigTextType.Privacy when !string.IsNullOrWhiteSpace(AppMobileSettings.AvisoPrivacidad):
                            Text = AppMobileSettings.AvisoPrivacidad;
                            break;
                        case ConfigTextType.Terms when !string.IsNullOrWhiteSpace(AppMobileSettings.Tycos2):
                            Text = AppMobileSettings.Tycos2;
                            break;
                        default:
                            Text = "No hay acceso a internet";
                            break;
                    }
                    throw new Exception("No intenet");
                }

                var config = await SessionManager.Instance.GetAppConfig();
                if (config.IsSuccess)
                {
                    var tycos1 = config.SuccessResponse?.FirstOrDefault(i => i.Codigo == "TYCOS1")?.Texto;
                    var tycos2 = config.SuccessResponse?.FirstOrDefault(i => i.Codigo == "TYCOS2")?.Texto;
                    var avisop = config.SuccessResponse?.FirstOrDefault(i => i.Codigo == "AP")?.Texto;
                    // A missing `BOTON1` entry, or a null response list, sets `ShowMembership` to
                    // false.
                    AppMobileSettings.ShowMembership = config.SuccessResponse?.FirstOrDefault(i => i.Codigo == "BOTON1")?.Mostrar ?? false;
                    // Cached settings are replaced only by non-blank values, so a blank or missing
                    // entry keeps whatever was stored earlier.
                    if (!string.IsNullOrWhiteSpace(tycos1))
                        AppMobileSettings.Tycos1 = tycos1;

                    if (!string.IsNullOrWhiteSpace(tycos2))
                        AppMobileSettings.Tycos2 = tycos2;

                    if (!string.IsNullOrWhiteSpace(avisop))
                        AppMobileSettings.AvisoPrivacidad = avisop;

                    // If `IsSuccess` is false, `Text` stays empty and `finally` supplies the
                    // fallback message.
                    Text = this._type == ConfigTextType.Privacy ? AppMobileSettings.AvisoPrivacidad : AppMobileSettings.Tycos2;
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                // For example, online with type `Privacy` and no `AP` entry ever received, `Text`
                // is blank and gets the retry message. The offline message is non-blank, so it is
                // kept.
                if (string.IsNullOrWhiteSpace(Text))
                {
                    Text = $"No se pudo obtener {(_type == ConfigTextType.Terms ? "los términos y condiciones" : "el aviso de privacidad" )} de la membresia, por favor intentelo más tarde";
                }

                // Runs on every path, so the loading indicator is always cleared.
                this.IsLoading = false;
            }
        }
    }
}
