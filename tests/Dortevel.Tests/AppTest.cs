using System.Text.RegularExpressions;
using Dortevel.Host;

namespace Dortevel.Tests
{
    /// <summary>
    /// Starts the app on the phone stand-in with a fresh device store and an in-process server,
    /// the way a user's first start does; each test drives it with screen commands.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "dortevel-test-" + Guid.NewGuid().ToString("N"));
        protected Phone Phone;

        protected Phone Start()
        {
            Phone = Phone.Start(DataDir);
            return Phone;
        }

        /// <summary>Starts past the walkthrough, on the login screen.</summary>
        protected Phone StartAtLogin()
        {
            Start();
            Tap("bt_close_icon");
            return Phone;
        }

        /// <summary>Signs in with e-mail and password from the login screen.</summary>
        protected string SignIn(string email = "demo@dortevel.example", string password = "Demo1234")
        {
            StartAtLogin();
            Do("type " + Number("CORREO ELECTRÓNICO") + " " + email);
            Do("type " + Number("CONTRASEÑA)") + " " + password);
            return Tap("INICIA SESIÓN");
        }

        protected string Do(string command) => Phone.Do(command);

        /// <summary>Taps the first interactive line that contains the text.</summary>
        protected string Tap(string text) => Do("tap " + Number(text));

        /// <summary>Runs an app call on the UI loop and waits for its result.</summary>
        protected T Run<T>(Func<Task<T>> call) => Phone.Loop.Invoke(call).GetAwaiter().GetResult();

        /// <summary>The number of a toolbar item (they share the "toolbar:" line).</summary>
        protected int Toolbar(string name) => int.Parse(Regex.Match(Phone.Screen, @"\[(\d+)\] " + name + @"\b").Groups[1].Value);

        /// <summary>The number of the first interactive line that contains the text.</summary>
        protected int Number(string text, string screen = null)
        {
            foreach (var line in (screen ?? Phone.Screen).Split('\n'))
            {
                var start = line.IndexOf('[');
                var end = line.IndexOf(']');
                if (start >= 0 && end > start && line.Contains(text) && int.TryParse(line.Substring(start + 1, end - start - 1), out int n))
                    return n;
            }
            throw new Xunit.Sdk.XunitException($"'{text}' is not on the screen:\n{screen ?? Phone.Screen}");
        }

        public void Dispose()
        {
            Phone?.Dispose();
            try { Directory.Delete(DataDir, true); } catch { }
        }
    }
}
