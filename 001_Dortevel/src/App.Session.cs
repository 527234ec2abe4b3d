/*
 * Static session helpers on the application object reset navigation on logout, refresh the cached
 * membership tier, send a 3-D Secure redirect back to the pending membership payment, open the NPS
 * survey and post a closing NPS update. The two static flags IsCheckingMembershipStatus and
 * LoadNpsCheck are set before each remote call and cleared afterwards, so overlapping membership
 * or NPS checks return early. Results are written to AppMobileSettings and
 * MembershipSubscriptionInfo. Remote-call and navigation exceptions are caught and ignored, so
 * callers are not told of failures.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Services;
using Dortevel.Views.Membership;
using Dortevel.Views.Nps;
using LanbeLia.Model;
using LanbeLia.Models;
using LanbeLia.Services;
using SessionManager = LanbeLia.Services.SessionManager;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel
{
    public partial class App : Application
    {

        /// <summary>
        /// If the current route does not contain "login", the shell is rebuilt, which discards the
        /// old navigation stack, and the app moves to the login route with the flyout disabled.
        /// Otherwise it only pops back to the root page.
        /// </summary>
        public static async Task LogOut()
        {
            try
            {
                StartSettings();
                // This is set after StartSettings, so this value holds whatever that reset wrote.
                Dortevel.Helpers.AppMobileSettings.HasRunBefore = true;

                if (!Shell.Current.CurrentState.Location.OriginalString.Contains("login"))
                {
                    Current.MainPage = new Dortevel.AppShell();
                    AppShell.Current.FlyoutBehavior = FlyoutBehavior.Disabled;
                    await Shell.Current.GoToAsync("//login", true);
                }
                else
                {
                    await Shell.Current.Navigation.PopToRootAsync();
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// This only runs for a logged-in, non-guest user, and a call made while a check is already
        /// running returns at once. A failed response clears the cached info. An exception leaves
        /// the previous value in place, and the status logic below then runs on that older value.
        /// </summary>
        public static async Task CheckMembershipStatus()
        {
            if (!AppMobileSettings.IsGuestUser && AppMobileSettings.IsLogin)
            {
                if (IsCheckingMembershipStatus)
                    return;
                IsCheckingMembershipStatus = true;
                try
                {
                    var membershipResponse = await SessionManager.Instance.GetOpenPayUserSubscription();

                    if (membershipResponse.IsSuccess)
                    {
                        MembershipSubscriptionInfo = membershipResponse.SuccessResponse;
                    }
                    else
                    {
                        MembershipSubscriptionInfo = null;
                    }
                }
                catch (Exception e)
                {
                }

                // Status 1 or 3 counts as active, and status 3 also marks the membership as
                // canceled. The tier comes from MembershipMonths with thresholds of 12, 9, 6 and
                // 3. For example, 7 months fails the 12 and 9 checks but passes 6, giving
                // Memmbership3. 2 months falls through to Memmbership1.
                if (MembershipSubscriptionInfo?.Status == 1 || MembershipSubscriptionInfo?.Status == 3)
                {
                    Dortevel.Helpers.AppMobileSettings.IsUserMembershipActive = true;
                    Dortevel.Helpers.AppMobileSettings.IsUserMembershipCanceled = MembershipSubscriptionInfo?.Status == 3;

                    if (MembershipSubscriptionInfo.MembershipMonths >= 12)
                    {
                        Dortevel.Helpers.AppMobileSettings.UserMembershipType = Membership.Memmbership5;
                    }
                    else if (MembershipSubscriptionInfo.MembershipMonths >= 9)
                    {
                        Dortevel.Helpers.AppMobileSettings.UserMembershipType = Membership.Memmbership4;
                    }
                    else if (MembershipSubscriptionInfo.MembershipMonths >= 6)
                    {
                        Dortevel.Helpers.AppMobileSettings.UserMembershipType = Membership.Memmbership3;
                    }
                    else if (MembershipSubscriptionInfo.MembershipMonths >= 3)
                    {
                        Dortevel.Helpers.AppMobileSettings.UserMembershipType = Membership.Memmbership2;
                    }
                    else
                    {
                        Dortevel.Helpers.AppMobileSettings.UserMembershipType = Membership.Memmbership1;
                    }
                }
                else
                {
                    Dortevel.Helpers.AppMobileSettings.IsUserMembershipActive = false;
                    Dortevel.Helpers.AppMobileSettings.UserMembershipType = Membership.None;
                }

                // The flag is cleared here only on the logged-in path. It is still reached after a
                // failed request, because the exception is caught above.
                IsCheckingMembershipStatus = false;
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it. If the top page is the payment page, its
        /// view model verifies the transaction directly. If it is a web view, that page is popped
        /// on the main thread first, and then the page now on top verifies the transaction.
        /// </summary>
        public async static void Load3DSecureRedirect(string transactionId)
        {
            try
            {
                AppMobileSettings.IsBrowserOpen = false;


                var page = Shell.Current.Navigation.NavigationStack.LastOrDefault();

                if (page is MembershipPayPage membershipPayPage)
                {
                    await (membershipPayPage.BindingContext as Dortevel.ViewModels.Membership.MembershipViewModel).VerifyTransaction(transactionId);
                }
                else if (page is WebViewPage)
                {
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        return await page.Navigation.PopAsync();
                    });

                    // The stack is read again because `page` still points to the web view that was
                    // just removed.
                    page = Shell.Current.Navigation.NavigationStack.LastOrDefault();

                    await (page.BindingContext as Dortevel.ViewModels.Membership.MembershipViewModel).VerifyTransaction(transactionId);
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// A positive Id means a survey is pending. The Id is stored so SaveOnClose can send it,
        /// and the survey is pushed on top of home unless IsOpenNPS is already set.
        /// </summary>
        public static async Task CheckNPS()
        {
            if (!AppMobileSettings.IsLogin)
                return;

            if (LoadNpsCheck)
                return;

            LoadNpsCheck = true;

            try
            {

                var responseNpsScore = await SessionManager.Instance.GetNPS_Score();

                if (responseNpsScore.IsSuccess)
                {
                    if (responseNpsScore.SuccessResponse?.Id > 0)
                    {
                        AppMobileSettings.NpsScoreId = responseNpsScore.SuccessResponse.Id;
                        await Device.InvokeOnMainThreadAsync(async () =>
                        {
                            try
                            {
                                if (!AppMobileSettings.IsOpenNPS)
                                {
                                    await Shell.Current.GoToAsync("//home", false);
                                    await Shell.Current.Navigation.PushAsync(new NpsStartPage());
                                }
                            }
                            catch
                            {
                            }

                            return;
                        });
                    }
                }
            }
            catch (Exception e)
            {
            }

            // The flag is cleared after the try block, so a later call can run again even after a
            // failure.
            LoadNpsCheck = false;
        }

        public static Task SaveOnClose()
        {
            // This runs on the thread pool. On phones it sends the stored NPS id, and on other
            // devices it sends 0. The remaining arguments are zeros and nulls, and any failure is
            // ignored.
            return Task.Run(async () =>
            {
                try
                {
                    await SessionManager.Instance.NPS_UpdateScore(Device.Idiom == TargetIdiom.Phone ? Dortevel.Helpers.AppMobileSettings.NpsScoreId : 0, 0, 0, null, null);
                }
                catch
                {
                }
            });
        }
    }

}
