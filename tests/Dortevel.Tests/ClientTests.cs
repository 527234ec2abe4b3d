using Dortevel.Helpers;
using Xunit;
using OldClient = Dortevel.Services.SessionManager;
using Client = LanbeLia.Services.SessionManager;

namespace Dortevel.Tests
{
    /// <summary>
    /// The rules both API clients rest on, through the clients themselves against the server
    /// stand-in (the phone's network sends every request there).
    /// </summary>
    public class ClientTests : AppTest
    {
        [Fact]
        public void OldClientRenewsARefusedServiceTokenAndSendsTheRequestAgain()
        {
            Start();
            // A token the server refuses makes the old client get a new one and resend. So the
            // call succeeds and the stored token changes.
            Phone.Loop.Invoke(() => AppSettings.SetProperty("AppToken", "stale-token"));

            var (success, reply, _) = Run(() => OldClient.Instance.GetResetPasswordV2("demo@dortevel.example"));

            Assert.True(success);
            Assert.NotNull(reply);
            Assert.NotEqual("stale-token", Phone.Loop.Invoke(() => AppSettings.GetProperty("AppToken")));
        }

        [Fact]
        public void ClientReadsTheServersRefusalAndAnExpiredSessionSignsInAgain()
        {
            Start();
            var refused = Run(() => Client.Instance.Login("demo@dortevel.example", "wrong"));
            Assert.False(refused.IsSuccess);
            // A refusal still yields success false with the server's message read into
            // ErrorResponse.
            Assert.False(string.IsNullOrEmpty(refused.ErrorResponse?.Message));

            Phone.Loop.Invoke(() =>
            {
                AppMobileSettings.IsLogin = true;
                AppMobileSettings.UserEmail = "demo@dortevel.example";
                AppMobileSettings.UserPassword = "Demo1234";
                Client.Instance.SetTokenValue("expired");
                // The expiry is a minute in the past, in round-trip "O" format. The stored e-mail
                // and password let the client sign in again before Profile.
                Client.Instance.SetTokenExpirationTime(DateTime.Now.AddMinutes(-1).ToString("O"));
            });
            var profile = Run(() => Client.Instance.Profile());

            Assert.True(profile.IsSuccess);
            Assert.Equal("demo@dortevel.example", profile.SuccessResponse.Correo);
        }
    }
}
