/*
 * Drives a page that sizes images from the display width, shows the app version and guest status,
 * and maps taps to page navigation, a help-desk toggle, a mail composer, logout and account
 * removal. The constructor and OnAppearing both call LoadingDataAsync, which only fills Version
 * from VersionTracking. Account removal goes through a popup that receives RemoveAccount as its
 * callback, so the API call runs only when the popup invokes it.
 */
using Dortevel.Helpers;
using Dortevel.ViewModels.Base;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using UXDivers.Artina.Shared;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using Dortevel.Views.Popup;
using Dortevel.Views;
using LanbeLia.Services;
using SessionManager = LanbeLia.Services.SessionManager;
using LanbeLia.Model;
using Dortevel.Services.Api;
using Dortevel.Services;
using Rg.Plugins.Popup.Services;

namespace Dortevel.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        #region Variables

        bool _isLoading;

        Command _onQACommand;

        Command _onHelpDeskCommand;

        Command _onSendEmailCommand;

        Command _onTermsCommand;

        Command _onPrivacyCommand;

        Command _onLogoutCommand;

        public bool _showHelpDesk;
        #endregion

        #region Constructor

        public SettingsViewModel()
        {
            // As a get-only auto-property, OnRemoveAccount can only be assigned here, unlike the
            // lazily created commands below.
            OnRemoveAccount = new Command(ExecuteRemoveAccountCommand);
            
            LoadingDataAsync();

        }
        #endregion

        #region Life Cycle

        public override async void OnAppearing()
        {
            base.OnAppearing();
            await LoadingDataAsync();

        }
        #endregion

        #region Properties

        public double WidthScreen
        {
            get
            {
                // Converts pixel width to device-independent units; for example, 1080 pixels at
                // density 3 gives 360.
                return DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
            }
        }
        public double HeightImage
        {
            get
            {
                // Scales with the screen width by a fixed ratio: a width of 360 gives about 38.3.
                return WidthScreen * 0.10638298094272614;
            }
        }

        public double WidthTopImage
        {
            get
            {
                // Subtracts 16 from the screen width: 360 gives 344.
                return WidthScreen - 16;
            }
        }

        public double HeightTopImage
        {
            get
            {
                // Keeps a fixed ratio to WidthTopImage: 344 gives about 108.9.
                return WidthTopImage * 0.3164893686771393;
            }
        }

        /// <summary>
        /// Read from AppMobileSettings on every get with no change notice, so bindings only see a
        /// new value when they reread it.
        /// </summary>
        public bool IsGuest => AppMobileSettings.IsGuestUser;
        public bool ShowHelpDesk
        {
            get
            {
                return _showHelpDesk;
            }
            set
            {
                SetProperty(ref _showHelpDesk, value);
            }
        }

        string _version = "1.0.0";
        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                SetProperty(ref _version, value);
            }
        }



        public Command OnQACommand => _onQACommand ?? (_onQACommand = new Command(ExecuteQACommand));
        public Command OnHelpDeskCommand => _onHelpDeskCommand ?? (_onHelpDeskCommand = new Command(ExecuteHelpDeskCommand));
        public Command OnTermsCommand => _onTermsCommand ?? (_onTermsCommand = new Command(ExecuteTermsCommand));
        public Command OnPrivacyCommand => _onPrivacyCommand ?? (_onPrivacyCommand = new Command(ExecutePrivacyCommand));
        public Command OnLogoutCommand => _onLogoutCommand ?? (_onLogoutCommand = new Command(ExecuteLogoutCommand));
        public Command OnSendEmailCommand => _onSendEmailCommand ?? (_onSendEmailCommand = new Command(ExecuteSendEmailCommand));

        #endregion

        #region Events

        public Command OnRemoveAccount { get;  }
     

        private async void ExecuteTermsCommand(object obj)
        {
            await Shell.Current.Navigation.PushAsync(new TermAndConditionsPage(false));
        }

        private async void ExecutePrivacyCommand(object obj)
        {
            await Shell.Current.Navigation.PushAsync(new PrivacyPage(true));
        }

        private async void ExecuteQACommand(object obj)
        {
            await Shell.Current.Navigation.PushAsync(new QAPage());

        }


        private void ExecuteHelpDeskCommand(object obj)
        {
            // Each tap flips ShowHelpDesk between true and false.
            ShowHelpDesk = !ShowHelpDesk;
        }

        private void ExecuteSendEmailCommand(object obj)
        {
            try
            {
                // Opens the mail composer with a fixed subject, body and recipient; the returned
                // task is not awaited, so the command returns immediately.
                Email.ComposeAsync("Mesa de Ayuda", "Escribe aquí", "mesadeayuda@cafeteria.example");
            }
            catch (Exception)
            {
            }

        }

        private async void ExecuteLogoutCommand(object obj)
        {
            await App.LogOut();
        }


        private async void ExecuteRemoveAccountCommand(object obj)
        {
            await Shell.Current.Navigation.PushPopupAsync(new RemoveAccountPopupPage(RemoveAccount));
        }

        private async void RemoveAccount()
        {
            try
            {
                // IsBusy is also reset in the catch, because an exception skips the reset after
                // the call.
                IsBusy = true;
                var result = await SessionManager.Instance.RemoveAccount();
                IsBusy = false;

                if (result.IsSuccess)
                {
                    // Logs out before the success alert is shown; the return skips the failure
                    // alert below.
                    await App.LogOut();

                    await AlertManager.ShowAlert("Cuenta", "Cuenta eliminada con éxito", "Ok", AlertManager.AlertType.Standard, null, null, "#1D3665", "#5CB948");
                    return;
                }

            }
            catch (Exception)
            {
                IsBusy = false;
            }

            // Reached when the API reports failure or the call throws, so both cases show the same
            // message.
            await AlertManager.ShowAlert("Cuenta", "Lo sentimos, no se pudo eliminar la cuenta, por favor intentelo más tarde", "Ok", AlertManager.AlertType.Standard, null, null, "#1D3665", "#5CB948");
        }

        #endregion


        #region Methods

        private async Task LoadingDataAsync()
        {
            if (_isLoading)
                return;

            _isLoading = true;
            try
            {
                var version = VersionTracking.CurrentVersion;
                var build = VersionTracking.CurrentBuild;
                // Formats the version, then the build in parentheses: version 2.1 and build 14
                // give "2.1 (14)". On an exception Version keeps its earlier value, initially
                // "1.0.0".
                Version = $"{version} ({build})";
            }
            catch (Exception)
            {
            }

            _isLoading = false;
        }
        #endregion
    }
}
