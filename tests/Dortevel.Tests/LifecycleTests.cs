/*
 * Checks what the app does on resume and on a push that arrives while it is open. Each test signs
 * in, then changes the in-process server's state or the environment and replays the "resume" or
 * "push" screen command. The assertions read the rendered screen, the server's state,
 * NotificationCentre.Delivered and the stored settings. The badge setting is read through
 * Phone.Loop so it is read on the UI loop.
 */
using Dortevel.Helpers;
using Dortevel.Host;
using Dortevel.Model;
using Xunit;

namespace Dortevel.Tests
{
    /// <summary>What happens on resume and when a notification arrives in the foreground.</summary>
    public class LifecycleTests : AppTest
    {
        [Fact]
        public void ANewerStoreVersionSignsOutAndOffersTheUpdateAnEqualOneShowsNothing()
        {
            // The seeded store version and the app's own version are left as they are, so resume
            // stays on Home with no update offer.
            SignIn();
            Assert.Contains("(HomePage)", Do("resume"));
            Assert.DoesNotContain("Existe una versión", Phone.Screen);

            // A plain string order ranks "1.10" below "1.9", yet the test expects the store
            // version to count as newer, as a part-by-part comparison gives (10 > 9).
            Phone.Server.State.Seed.Versions.Android = "1.10";
            Environment.SetEnvironmentVariable("DORTEVEL_APP_VERSION", "1.9");
            try
            {
                var screen = Do("resume");
                Assert.Contains("(LoginPage)", screen);
                Assert.Contains("Existe una versión más nueva de Dortevel en la tienda.", screen);
                screen = Do("answer Descargar");
                Assert.Contains("https://play.google.com/store/apps/details?id=com.example.loyaltyapp", screen);
            }
            finally
            {
                // The variable is process-wide, so it is cleared even when an assertion fails;
                // otherwise the next test would start with the override.
                Environment.SetEnvironmentVariable("DORTEVEL_APP_VERSION", null);
            }
        }

        [Fact]
        public void EachNotificationCategoryOpensItsRouteShowsItsAlertAndLeavesTheCentre()
        {
            SignIn();
            // Each push carries a higher badge; the last one arrives on PROMOCIONES and Home shows it.
            var badge = 0;
            // Each category is paired with the page its push is expected to open; "16" comes last,
            // so the loop ends on Home with that push's badge.
            foreach (var (category, page) in new[] { ("15", "MiDortevelPage"), ("14", "StoresPage"), ("11", "MyShoppingPage"), ("12", "PromotionsPage"), ("16", "HomePage") })
            {
                // The fields after the category are title | message | (empty) | badge, and ++badge
                // gives the pushes badges 1 to 5.
                var screen = Do($"push {category} Aviso | Mensaje {category} | | {++badge}");
                Assert.Contains($"({page})", screen);
                Assert.Contains($"Mensaje {category}", screen);
                // Dismisses the push's alert before the next push arrives.
                Do("answer Ok");
            }
            Assert.Empty(NotificationCentre.Delivered);
            // The stored badge is the last push's value, 5, not a sum of the five badges.
            Assert.Equal(5, Phone.Loop.Invoke(() => AppSettings.GetIntegerProperty("IconNotificationBadge")));
            Assert.Contains("news (5)", Phone.Screen);

            // The list clears the stored count, and Home shows the plain bell on return.
            Assert.Contains("(NotificationsListPage)", Do("tap " + Toolbar("news")));
            var home = Do("back");
            Assert.Contains("(HomePage)", home);
            Assert.DoesNotContain("news (", home);
        }

        [Fact]
        public void ANotificationWithoutTitleAndMessageIsIgnored()
        {
            SignIn();
            // Title and message are both empty, and the badge is 7.
            var screen = Do("push 14 | | | 7");

            Assert.Contains("(HomePage)", screen);
            // Unlike the handled pushes in the previous test, this one stays in the notification
            // centre.
            Assert.Single(NotificationCentre.Delivered);
            // The ignored push's badge of 7 must not reach the stored badge.
            Assert.NotEqual(7, Phone.Loop.Invoke(() => AppSettings.GetIntegerProperty("IconNotificationBadge")));
        }

        [Fact]
        public void ResumeReadsTheMembershipAndItsTierFromTheMonthsPaid()
        {
            SignIn();
            Do("resume");
            // The demo user starts unpaid, so resume reports no membership.
            Assert.False(AppMobileSettings.IsUserMembershipActive);
            Assert.Equal(Membership.None, AppMobileSettings.UserMembershipType);

            // Each pass marks the user paid for that many months, resumes, and expects the tier: 1
            // gives Memmbership1, 3 gives Memmbership2 and 12 gives Memmbership5.
            foreach (var (months, tier) in new[] { (1, Membership.Memmbership1), (3, Membership.Memmbership2), (12, Membership.Memmbership5) })
            {
                Phone.Server.State.MarkPaid("demo@dortevel.example", months);
                Do("resume");
                Assert.True(AppMobileSettings.IsUserMembershipActive);
                Assert.Equal(tier, AppMobileSettings.UserMembershipType);
            }
        }
    }
}
