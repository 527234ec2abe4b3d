/*
 * Shows a popup alert whose title, message, button text, type and colors reach the page through an
 * AlertViewModel set as its binding context. Each of its two buttons runs its own optional
 * callback and then pops the popup.
 */
using Dortevel.Helpers;
using Dortevel.ViewModels.Login;
using Rg.Plugins.Popup.Extensions;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Kept so the close handler can run it later; when null, the close button only dismisses
        /// the popup.
        /// </summary>
        System.Action _onClose;
        System.Action _onClickButton;
        public AlertPage(string title, string message, string ok, AlertManager.AlertType alertType, System.Action onClickButton = null, System.Action onClose = null, string titleBackgroundColor = "", string buttonBackgroundColor = "")
        {
            InitializeComponent();
            _onClickButton = onClickButton;
            _onClose = onClose;
            BindingContext = new AlertViewModel
            {
                Title = title,
                Text = message,
                AcceptButtonText = ok,
                AlertTypeOption = alertType,
                TitleBackgroundColor = titleBackgroundColor,
                ButtonBackgroundColor = buttonBackgroundColor
            };
        }

        private void okButton_Clicked(object sender, System.EventArgs e)
        {
            // The callback is invoked before the pop is requested.
            _onClickButton?.Invoke();
            Navigation.PopPopupAsync();
        }

        private void CloseButton_Clicked(object sender, System.EventArgs e)
        {
            // Same order as the OK handler, but with the close callback.
            _onClose?.Invoke();
            Navigation.PopPopupAsync();
        }
    }
}
