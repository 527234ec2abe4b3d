/*
 * Opens an alert as an animated Rg.Plugins.Popup page on the current Shell's navigation stack, and
 * the returned task completes once the push does. HasCard shows AlertHasCardPage, which receives
 * none of the arguments. Every other AlertType passes the title, message, button text, both
 * callbacks and the two hex colors on to AlertPage.
 */
using System;
using System.Threading.Tasks;
using Dortevel.Views.Login;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Dortevel.Helpers
{
    public class AlertManager
    {
        public enum AlertType
        {
            Standard,
            StandardBlue,
            SendInfoToUser,
            GetVirtualCard,
            GetVirtualCardBlue,
            HasCard,
            Warning
        }
        public AlertManager() { }
        /// <summary>
        /// Defaults apply to any argument left out, so a bare ShowAlert() shows the placeholder
        /// title, message and button texts with the default title and button hex colors and no
        /// callbacks.
        /// </summary>
        public static async Task ShowAlert( string title = "Titulo",
                                            string message = "Mensaje",
                                            string ok = "Ok",
                                            AlertType alertType = AlertType.Standard,
                                            Action onClickButton = null,
                                            Action onClose = null,
                                            string  titleBackgroundColor = "#1D3665",
                                            string buttonBackgroundColor = "#5CB948")
        {

            if (alertType == AlertType.HasCard)
            {
                await Shell.Current.Navigation.PushPopupAsync(new AlertHasCardPage(), true);

            }
            else
            {
                await Shell.Current.Navigation.PushPopupAsync(new AlertPage(title, message, ok, alertType, onClickButton, onClose, titleBackgroundColor, buttonBackgroundColor), true);
            }

        }
    }
}
