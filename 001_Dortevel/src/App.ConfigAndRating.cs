/*
 * Part of the App class, holding shared static flags and the routines that load remote
 * configuration, show a one-time image popup, and drive the NPS and app-rating prompt.
 * VerifyNpsCheck reads a "rate|date" pair stored under the preference key "rate_S", which
 * SaveCurrentRate writes. It sends that rate to the NPS notifications call, then posts a pending
 * answer, requests a native review on Android, or pushes a full-screen NPS modal. Static booleans
 * such as displayed and LoadNpsCheck act as guards so these routines do not repeat or overlap.
 * Exceptions are caught and logged or dropped rather than propagated.
 */
using System;
using System.Threading.Tasks;
using AppConfigResponse = Dortevel.Model.Api.AppConfigResponse;
using UXDivers.Artina.Shared;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Dortevel.Views;
using Dortevel.Helpers;
using LanbeLia.Model;
using LanbeLia.Models;
using LanbeLia.Services;
using System.Collections.Generic;
using System.Globalization;
using Dortevel.Model.Api;
using Dortevel.Model;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Dortevel
{
    public partial class App : Application
    {
        public static bool LoadingVerison = false;
        public static bool LoadingBithDate = false;

        public static bool LoadingAppRate = false;

        public static bool AlredyTested = false;

        public static bool IsInternetAvailable = true;
        public static bool HideMemeberShip = true;

        public static Tabs TabSelected { get; set; } = Tabs.None;

        public static MembershipSubscriptionInfoResponse MembershipSubscriptionInfo { get; set; } = null;

        void InitializeComponents()
        {
        }

        public static bool displayed = false;

        /// <summary>
        /// Shows at most one popup per process run. The displayed flag is checked before the fetch
        /// and again before scheduling, and it is set on the main thread before the push. Only the
        /// first notification's Imagen is used. An empty or whitespace image shows nothing and
        /// leaves displayed false, so a later call can try again.
        /// </summary>
        public async static void HowShowMiSyrolioPopUp()
        {
            if (displayed)
                return;

            try
            {
                var responses = await SessionManager.Instance.GetNotificationsMessage();

                if (responses.IsSuccess)
                {
                    var infor = responses?.SuccessResponse?.FirstOrDefault();
                    var img = infor?.Imagen;
                    if (!String.IsNullOrWhiteSpace(img) && !displayed )
                    {
                        // Navigation has to run on the UI thread. Exceptions from the push are
                        // logged inside this lambda because the outer try has already exited once
                        // BeginInvokeOnMainThread returns.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            displayed = true;
                            try
                            {
                                await Shell.Current.Navigation.PushPopupAsync(new MiDortevel4BenefitsPopupPage(responses.SuccessResponse.FirstOrDefault().Imagen), true);
                            }
                            catch(Exception ex)
                            {
                                System.Console.WriteLine(ex);
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// ShowMembership follows the Mostrar flag of the entry whose Codigo is "BOTON1". If that
        /// entry is missing or Mostrar is null, it becomes false. A failed response or an exception
        /// leaves the setting unchanged.
        /// </summary>
        public async static Task GetAppConfig()
        {
            try
            {
                var responses = await SessionManager.Instance.GetAppConfig();

                if (responses.IsSuccess)
                {
                    bool? boton1 = responses?.SuccessResponse?.FirstOrDefault(i => i.Codigo == "BOTON1")?.Mostrar;
                    AppMobileSettings.ShowMembership = boton1.GetValueOrDefault();
                }
            }
            catch
            {
            }
        }

        public static bool IsCheckingMembershipStatus = false;

        public async static void VerifyStatusMembership()
        {
            System.Diagnostics.Debug.WriteLine("Entra verificar membresia");
        }

        /// <summary>
        /// Reentrancy guard for VerifyNpsCheck. It is set before the network call and cleared on
        /// each exit path, including just before each recursive call.
        /// </summary>
        public static bool LoadNpsCheck = false;

        public async static void VerifyNpsCheck()
        {
            if (SessionManager.Instance.Client is null)
                return;

            if (LoadNpsCheck)
                return;

            string currentTimeDate = DateTime.Now.ToString("dd/MM/yyyy");
            // The stored value has the form "rate|dd/MM/yyyy". Anything that does not split into
            // exactly two parts, including the empty default, leaves the rate at "0" with no date.
            var rate_Secciones = AppPreferences.CurrentInstance.Get<string>("rate_S", "");
            var split = rate_Secciones.Split('|');
            string currentRate = "0";
            string currentDateRate = "";
            if (split.Length == 2)
            {
                currentRate = split[0];
                currentDateRate = split[1];
            }
            // has a session
            try
            {
                var parameters = new Dictionary<string, object>
               {
                    {"calificacionNps", currentRate }
                };

                LoadNpsCheck = true;

                var currentMessages = await SessionManager.Instance.GetNotificationsNps(parameters);

                if (!currentMessages.IsSuccess)
                {
                    LoadNpsCheck = false;
                    return;
                }

                bool anyCase = false;
                foreach (var notification in currentMessages.SuccessResponse)
                {
                    // An AP2 entry marks that a prompt may be shown. When a previous date is
                    // stored, the prompt is due only once DiasRespuesta days have passed: with a
                    // wait of 7, it is due from the stored date plus 7 onward. When due, the rate
                    // resets to "0", or to "1" if NativeRateSably is true to choose the native
                    // review. Before that, anyCase is cleared for this entry.
                    if (notification.TipoNps == "AP2")
                    {
                        // App Good for Show
                        anyCase = true;

                        if (currentDateRate != "")
                        {
                            // Both dates go through the dd/MM/yyyy string form, so the time of day
                            // is dropped and only whole days are compared.
                            string currentDateTimeDatePlus = DateTime.ParseExact(currentDateRate, "dd/MM/yyyy", CultureInfo.CurrentCulture).AddDays(notification.DiasRespuesta).ToString("dd/MM/yyyy");
                            DateTime firstDateTime = DateTime.ParseExact(currentTimeDate, "dd/MM/yyyy", CultureInfo.CurrentCulture);
                            DateTime secondDateTime = DateTime.ParseExact(currentDateTimeDatePlus, "dd/MM/yyyy", CultureInfo.CurrentCulture);

                            if (firstDateTime >= secondDateTime)
                            {
                                // show app rate;
                                currentRate = "0";

                                if (AppMobileSettings.NativeRateSably == true)
                                {
                                    currentRate = "1";
                                }
                            }
                            else
                            {
                                anyCase = false;
                            }

                        }
                    }
                    else
                    {
                        // A non-AP2 entry with a pending nonzero rate sends that rate as the
                        // answer to this notification. It then stores "0" with today's date and
                        // restarts the whole check. If sending throws, the loop moves on to the
                        // next notification.
                        if(currentRate != "0")
                        {
                            try
                            {
                                var parametersSend = new Dictionary<string, object>
                                {
                                    {"calificacionNpsID", notification.Id },
                                    {"respuestaNps", currentRate }
                                };
                                await SessionManager.Instance.SetNotificationsNps(parametersSend);

                                SaveCurrentRate("0");
                                LoadNpsCheck = false;
                                VerifyNpsCheck();
                                return;
                            }
                            catch { }
                        }
                    }
                    
                }
                if (!anyCase)
                {
                    LoadNpsCheck = false;
                    return;
                }
                
                // Only the first entry with RequiereRespuesta set is used. If there is none,
                // nothing is shown.
                if (currentMessages.SuccessResponse.FirstOrDefault(m => m.RequiereRespuesta == true) is NotificationsDetailResponse message)
                {
                   // On Android a rate of "1" requests the in-app review without awaiting it. It
                   // then stores "0" stamped with today, which restarts the waiting period, and
                   // reruns the check.
                   if (Device.RuntimePlatform == Device.Android && currentRate == "1")
                   {
                        InAppReview.RequestReviewAsync();
                        SaveCurrentRate("0");
                        LoadNpsCheck = false;
                        VerifyNpsCheck();
                        return;
                   }

                    // Only a rate of "0" opens the modal, so on iOS a rate of "1" shows nothing
                    // here.
                    if (currentRate == "0")
                    {
                        var modalNps = new NpsQuestionFullScreenModal(message);

                        await Xamarin.Forms.Shell.Current.Navigation.PushModalAsync(modalNps, true);
                    }
                }

            
            }
            catch
            {
            }
            // Also clears the guard after the modal path and after any exception swallowed above.
            LoadNpsCheck = false;
        }

        /// <summary>
        /// Writes the pair that VerifyNpsCheck parses, dated today, so the next waiting period is
        /// measured from now.
        /// </summary>
        public static void SaveCurrentRate(string currentRate)
        { 
            string currentTimeDate = DateTime.Now.ToString("dd/MM/yyyy");
            AppPreferences.CurrentInstance.Set<string>("rate_S", $"{currentRate}|{currentTimeDate}");
        }

        /// <summary>
        /// On iOS, forces NativeRateSably off unless the "nativeRateSably" preference is true. On
        /// other platforms, or when the preference is true, the current value is kept.
        /// </summary>
        public static void NativeRateSablyIosSetProperty()
        {
            if (Device.RuntimePlatform == Device.iOS && AppPreferences.CurrentInstance.Get<bool>("nativeRateSably", false) == false)
            {
                AppMobileSettings.NativeRateSably = false;
            }
        }
    }
}
