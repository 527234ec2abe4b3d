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
        public void OldClientSendsQuotesInsideItsSingleQuotedLiterals()
        {
            Start();
            Run(() => OldClient.Instance.Register("oneil@dortevel.example", "O'Neil", "D'Arcy", "01/02/1990", "H", "Clave'123"));

            var user = Phone.Server.State.FindUser("oneil@dortevel.example");
            Assert.Equal("O'Neil", user.Nombre);
            Assert.True(Run(() => OldClient.Instance.SingIn("oneil@dortevel.example", "Clave'123")).Item1);
        }

        [Fact]
        public void OldClientRenewsARefusedServiceTokenAndSendsTheRequestAgain()
        {
            Start();
            Phone.Loop.Invoke(() => AppSettings.SetProperty("AppToken", "stale-token"));

            var (success, user, _) = Run(() => OldClient.Instance.SingIn("demo@dortevel.example", "Demo1234"));

            Assert.True(success);
            Assert.NotNull(user);
            Assert.NotEqual("stale-token", Phone.Loop.Invoke(() => AppSettings.GetProperty("AppToken")));
        }

        [Fact]
        public void ClientReadsTheServersRefusalAndAnExpiredSessionSignsInAgain()
        {
            Start();
            var refused = Run(() => Client.Instance.Login("demo@dortevel.example", "wrong"));
            Assert.False(refused.IsSuccess);
            Assert.False(string.IsNullOrEmpty(refused.ErrorResponse?.Message));

            Phone.Loop.Invoke(() =>
            {
                AppMobileSettings.IsLogin = true;
                AppMobileSettings.UserEmail = "demo@dortevel.example";
                AppMobileSettings.UserPassword = "Demo1234";
                Client.Instance.SetTokenValue("expired");
                Client.Instance.SetTokenExpirationTime(DateTime.Now.AddMinutes(-1).ToString("O"));
            });
            var profile = Run(() => Client.Instance.Profile());

            Assert.True(profile.IsSuccess);
            Assert.Equal("demo@dortevel.example", profile.SuccessResponse.Correo);
        }

        [Fact]
        public void MembershipCallsGoToTheMembershipsApi()
        {
            Start();
            var config = Run(() => Client.Instance.GetAppConfig());

            Assert.True(config.IsSuccess);
            Assert.Contains(config.SuccessResponse, c => c.Codigo == "BOTON1");
        }
    }
}
