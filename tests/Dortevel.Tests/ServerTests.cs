using Xunit;
using Client = LanbeLia.Services.SessionManager;

namespace Dortevel.Tests
{
    /// <summary>The server stand-in's account rules, through the app's own client.</summary>
    public class ServerTests : AppTest
    {
        [Fact]
        public void ARegisteredUserSignsInAndASecondRegisterWithTheSameEmailIsRefused()
        {
            Start();
            var first = Run(() => Client.Instance.Register("Ana", "Ruiz", "Paz", "02/03/1991", "M", "ana@dortevel.example", "Clave123"));
            var again = Run(() => Client.Instance.Register("Ana", "Ruiz", "Paz", "02/03/1991", "M", "ana@dortevel.example", "Clave123"));

            Assert.True(first.IsSuccess);
            Assert.False(again.IsSuccess);
            Assert.True(Run(() => Client.Instance.Login("ana@dortevel.example", "Clave123")).IsSuccess);
            Assert.False(Run(() => Client.Instance.Login("ana@dortevel.example", "Clave124")).IsSuccess);
        }

        [Fact]
        public void ARecoveredPasswordWorksOnlyWithTheMailedCode()
        {
            Start();
            Assert.True(Run(() => Client.Instance.RecoverPassword("demo@dortevel.example")).IsSuccess);
            var code = Phone.Server.State.Mails.Last(m => m.To == "demo@dortevel.example").Code;

            Assert.False(Run(() => Client.Instance.RestorePassword(code + "9", "Nueva123", "Nueva123")).IsSuccess);
            Assert.True(Run(() => Client.Instance.RestorePassword(code, "Nueva123", "Nueva123")).IsSuccess);
            Assert.True(Run(() => Client.Instance.Login("demo@dortevel.example", "Nueva123")).IsSuccess);
        }
    }
}
