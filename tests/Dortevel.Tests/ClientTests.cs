using Dortevel.Helpers;
using Dortevel.Interfaces;
using Xamarin.Forms;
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
            var analytics = new AnalyticsLog();
            // Replaces the analytics service so every event the old client logs lands in this
            // list.
            DependencyService.RegisterSingleton<IFirebaseService>(analytics);
            // A stale token makes the server refuse the first request, so success requires a
            // renewal and a resend.
            Phone.Loop.Invoke(() => AppSettings.SetProperty("AppToken", "stale-token"));

            var (success, reply, _) = Run(() => OldClient.Instance.GetResetPasswordV2("demo@dortevel.example"));

            Assert.True(success);
            Assert.NotNull(reply);
            var token = Phone.Loop.Invoke(() => AppSettings.GetProperty("AppToken"));
            // The stored token must differ from the stale one, which shows the renewed token was
            // saved.
            Assert.NotEqual("stale-token", token);
            // The renewal's reply carries the new token; no analytics event may hold it.
            Assert.Contains(analytics.Events, e => e.StartsWith("Api-Response:"));
            Assert.DoesNotContain(analytics.Events, e => e.Contains(token));
        }

        /// <summary>The remote analytics log, recording what the app sends it.</summary>
        sealed class AnalyticsLog : IFirebaseService
        {
            public readonly List<string> Events = new List<string>();

            /// <summary>
            /// The lock keeps the list consistent if events are logged from threads other than the
            /// test's.
            /// </summary>
            public void LogEvent(string eventName) { lock (Events) Events.Add(eventName); }
            public void SetUserId(string userId) { }
            public void SetLogData(string name, string value) { }
            public void ClearLogData() { }
            public void ReportHandledException(Exception ex) { }
            public void SetCurrentScreen(string screenName) { }
            public void Crash() { }
            public void Logout() { }
            public bool IsFirebaseLogIn() => false;
        }

        [Fact]
        public void ClientReadsTheServersRefusalAndAnExpiredSessionSignsInAgain()
        {
            Start();
            var refused = Run(() => Client.Instance.Login("demo@dortevel.example", "wrong"));
            Assert.False(refused.IsSuccess);
            // A failed login must carry the server's message, not just a false flag.
            Assert.False(string.IsNullOrEmpty(refused.ErrorResponse?.Message));

            Phone.Loop.Invoke(() =>
            {
                // Stored credentials and an expiry one minute in the past let Profile sign in
                // again before the request.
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
    }
}
