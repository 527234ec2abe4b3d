using System;
using System.Threading.Tasks;
using Dortevel.Helpers;
using Dortevel.Views.MiDortevel;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using SessionManager = LanbeLia.Services.SessionManager;

namespace Dortevel
{
    /// <summary>
    /// App members that the other pieces call: the membership item refresh, the new-level popup
    /// and the look the login page takes from the platform.
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// The vibrant look a platform may hand the login page; none is set here, so the page keeps
        /// its own background.
        /// </summary>
        public static VibrantUI VibrantUI { get; set; }

        /// <summary>
        /// Reads the membership button flag (BOTON1) again and refreshes the member menu.
        /// </summary>
        public static async Task CheckShowMembership()
        {
            await GetAppConfig();
            Device.BeginInvokeOnMainThread(() => (Shell.Current as AppShell)?.UpdateBinding());
        }

        /// <summary>
        /// Reads the user's level from the server and shows it in the new-level popup; when the
        /// level can't be read, the stored one is shown. MI NIVEL reloads when it appears next.
        /// </summary>
        public static async void ShowNewLevelPopPup()
        {
            try
            {
                AppMobileSettings.SetSecureProperty("reloadmidorteveldata", true);
                var response = await SessionManager.Instance.MyLevel();
                if (response?.IsSuccess == true)
                    Helper.SetLevelToLocalStringFromServerId(response.SuccessResponse?.NivelActual);
                await Shell.Current.Navigation.PushPopupAsync(new LevelChangePopupPage(Helper.GetLevelFromLocalString()));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }

    public class VibrantUI
    {
        public string TitleString { get; set; }
        public Action<Page> MaterialEffect { get; set; }
    }
}
