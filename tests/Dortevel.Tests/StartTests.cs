/*
 * Checks the first start, which shows the walkthrough and then the login page, and a start that
 * finds a stored session without a user id and signs it out.
 */
using Dortevel.Helpers;
using Xunit;

namespace Dortevel.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void FirstStartShowsTheWalkthroughThenTheLoginScreen()
        {
            var screen = Start().Screen;
            Assert.Contains("(WalkthroughMainPage)", screen);

            screen = Tap("bt_close_icon");
            Assert.Contains("(LoginPage)", screen);
            Assert.Contains("entry: \"\" (CORREO ELECTRÓNICO)", screen);
            Assert.Contains("button: INICIA SESIÓN", screen);
        }

        [Fact]
        public void AStoredSessionWithoutUserIdIsSignedOutToLogin()
        {
            // Points the device store at this test's data folder first, so the settings below are
            // there when Start opens the app on it.
            Xamarin.Essentials.DeviceStore.Folder = DataDir;
            AppMobileSettings.HasRunBefore = true;
            AppMobileSettings.IsLogin = true;
            AppMobileSettings.UserEmail = "demo@dortevel.example";

            var screen = Start().Screen;

            Assert.Contains("(LoginPage)", screen);
            Assert.False(AppMobileSettings.IsLogin);
        }
    }
}
