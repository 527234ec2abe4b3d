/*
 * Backs a popup alert. Its title, body, button labels and hex colour strings are bindable
 * properties that start with defaults until a caller sets them. Each setter goes through the base
 * SetProperty so bound views refresh. Close dismisses every open popup. OK does the same and then,
 * only for the HasCard alert type, also pops the Shell page underneath, so the type must be set
 * before the user taps OK.
 */
using Dortevel.Helpers;
using Dortevel.ViewModels.Base;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;

namespace Dortevel.ViewModels.Login
{
    public class AlertViewModel : BaseViewModel
    {
        #region Attributes
        private Command _onOkCommand, _onCloseCommand;
        private string _title = "Title",
            _text = "Text",
            _acceptButtonText = "Ok",
            _cancelButtonText = "Cancel",
            _titleBackgroundColor = "#1D3665",
            _buttonBackgroundColor = "#5CB948";
        /// <summary>
        /// Only the OK command reads this, to decide whether a page is popped after the popups
        /// close.
        /// </summary>
        private AlertManager.AlertType _alertType;
        #endregion

        #region Properties
        public string Title { get => _title; set { SetProperty(ref _title, value); } }
        public string Text { get => _text; set { SetProperty(ref _text, value); } }
        public string AcceptButtonText { get => _acceptButtonText; set { SetProperty(ref _acceptButtonText, value); } }
        public string CancelButtonText { get => _cancelButtonText; set { SetProperty(ref _cancelButtonText, value); } }
        public AlertManager.AlertType AlertTypeOption { get => _alertType; set { SetProperty(ref _alertType, value); } }
        public string TitleBackgroundColor { get => _titleBackgroundColor; set { SetProperty(ref _titleBackgroundColor, value); } }
        public string ButtonBackgroundColor { get => _buttonBackgroundColor; set { SetProperty(ref _buttonBackgroundColor, value); } }
        public string CurrentEmail
        {
            get
            {
                // A null, empty or whitespace stored email falls back to a fixed placeholder
                // address, so the view never shows a blank value.
                if (!string.IsNullOrWhiteSpace(AppMobileSettings.UserEmail))
                {
                    return AppMobileSettings.UserEmail;
                }
                return "usuario@correo.example";
            }

        }

        #endregion

        #region Commands

        /// <summary>
        /// Comando cerrar la alerta
        /// </summary>
        public Command OnCloseCommand
        {
            // Built on first read and reused afterwards, so every binding gets the same command
            // instance.
            get => _onCloseCommand ?? (_onCloseCommand = new Command(ExecuteCloseCommand));
        }

        async void ExecuteCloseCommand(object obj)
        {
            await Shell.Current.Navigation.PopAllPopupAsync();
        }

        /// <summary>
        /// Comando aceptar la alerta
        /// </summary>
        public Command OnOkCommand
        {
            get => _onOkCommand ?? (_onOkCommand = new Command(ExecuteOkCommand));
        }

        async void ExecuteOkCommand(object obj)
        {
            await Shell.Current.Navigation.PopAllPopupAsync();
            if (AlertTypeOption == AlertManager.AlertType.HasCard)
            {
                // This runs after the popups are gone, so it removes the Shell page beneath the
                // alert and not the popup itself.
                await Shell.Current.Navigation.PopAsync();
            }

        }

        #endregion

        public AlertViewModel()
        {


        }
    }
}
