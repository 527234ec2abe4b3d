/*
 * Loads the privacy notice text for the privacy page and exposes a loading flag while it does so.
 * When online, it reads the text from the server's app config and otherwise falls back to the copy
 * stored in AppMobileSettings. The back command closes the page whether it was shown modally or
 * pushed.
 */
using System;
using System.Linq;
using Dortevel.Model.Api;
using Dortevel.Views;
using LanbeLia.Models;
using LanbeLia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Dortevel.ViewModels.Base;
using Xamarin.Forms.Xaml;
using Dortevel.Helpers;

namespace Dortevel.ViewModels
{
    public class PrivacyViewModel : BaseViewModel
    {
        private Command _onBackButtonPressed;

        private bool _showTab = true;
        private string _text = "";
        private bool _isLoading = true;
        /// <summary>
        /// LoadData is async void and is not awaited, so the constructor returns while the text is
        /// still loading; IsLoading already starts as true.
        /// </summary>
        public PrivacyViewModel(bool showTab = true)
        {
            ShowTab = showTab;
            LoadData();
        }
        
        public bool ShowTab
        {
            get { return _showTab; }
            set { SetProperty(ref _showTab, value); }
        }

        public string Text
        {
            get { return _text; }
            set { SetProperty(ref _text, value); }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public Command OnBackButtonPressed
        {
            get
            {
                return _onBackButtonPressed ?? (_onBackButtonPressed = new Command(ExecuteBackButtonPressed));
            }
        }

        /// <summary>
        /// If any page on the modal stack is a PrivacyPage, the page was opened modally and is
        /// closed with PopModalAsync; otherwise it is popped from the regular navigation stack.
        /// </summary>
        private async void ExecuteBackButtonPressed(object obj)
        {
            if (Shell.Current.Navigation.ModalStack.Any(p => p is PrivacyPage))
                await Shell.Current.Navigation.PopModalAsync(true);
            else
                await Shell.Current.Navigation.PopAsync(true);
        }

        private async void LoadData()
        {
            IsLoading = true;
            try
            {
                // When offline, Text is set to the stored notice or to a no-internet message. The
                // throw then skips the server call; the empty catch swallows it, and finally
                // clears IsLoading.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    if(string.IsNullOrWhiteSpace(AppMobileSettings.AvisoPrivacidad))
                    {
                        Text = "No hay acceso a internet";
                    }
                    else
                    {
                        Text = AppMobileSettings.AvisoPrivacidad;
                    }

                    throw new Exception("No intenet");
                }
                

                var response = await SessionManager.Instance.GetAppConfig();
                if(response.IsSuccess)
                {
                    // Each lookup takes the first entry whose Codigo matches; a missing entry or a
                    // null list gives null.
                    var tycos1 = response.SuccessResponse?.FirstOrDefault(i => i.Codigo == "TYCOS1")?.Texto;
                    var tycos2 = response.SuccessResponse?.FirstOrDefault(i => i.Codigo == "TYCOS2")?.Texto;
                    var aviso = response.SuccessResponse?.FirstOrDefault(i => i.Codigo == "AP")?.Texto;
                    var button1 = response.SuccessResponse?.FirstOrDefault(i => i.Codigo == "BOTON1")?.Mostrar;
                    
                    // A missing BOTON1 entry or a null Mostrar turns ShowMembership off.
                    AppMobileSettings.ShowMembership = button1 ?? false;

                    // Only non-blank server values overwrite the stored settings, so an empty
                    // field keeps the earlier copy.
                    if (!string.IsNullOrWhiteSpace(tycos1))
                        AppMobileSettings.Tycos1 = tycos1;

                    if (!string.IsNullOrWhiteSpace(tycos2))
                        AppMobileSettings.Tycos2 = tycos2;

                    if (!string.IsNullOrWhiteSpace(aviso))
                        AppMobileSettings.AvisoPrivacidad = aviso;

                    Text = AppMobileSettings.AvisoPrivacidad;
                }
            }
            catch
            {
            }
            finally
            {
                // Catches a failed response or an exception thrown before Text was filled, when
                // Text is still the initial empty string.
                if (string.IsNullOrWhiteSpace(Text))
                    Text = "No se pudo obtener el aviso de privacidad, por favor intentelo más tarde";
                IsLoading = false;
            }
        }

    }
}
