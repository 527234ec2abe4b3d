/*
 * Each test drives the app as a user would, through text: Tap, and the Screen of Start, give the
 * rendered screen as a string, and the assertions look in it for page markers such as "==
 * (LoginPage)", visible labels and alert texts. Effects on the server are checked directly in
 * Phone.Server.State, in its users and its sent mails, and app settings are read or set inside
 * Phone.Loop.Invoke. Tests that call Start a second time check what survives a new launch. The
 * phone's Google and Facebook account comes from two environment variables that WithSignInAccount
 * sets around a single step.
 */
using Dortevel.Helpers;
using Xunit;

namespace Dortevel.Tests
{
    /// <summary>
    /// The account jobs from the program's start, as a user does them: sign in (e-mail, Google,
    /// Facebook, guest), register, recover the password or the account, the profile, the card page
    /// and the settings; with the error paths they rest on.
    /// </summary>
    public class AccountTests : AppTest
    {
        /// <summary>
        /// The account the server knows before any test step: the tests rely on its password being
        /// Demo1234 and its profile name being Daniela Ortega Vela.
        /// </summary>
        const string Demo = "demo@dortevel.example";

        /// <summary>
        /// Types into the field found by its visible label; Number turns the label into the field
        /// number that the type command takes, the same kind of number written literally in "type
        /// 2" further down.
        /// </summary>
        string Type(string field, string text) => Do("type " + Number(field) + " " + text);
        /// <summary>
        /// Returns the screen text from the first "-- alert:" marker to the end, or "" when no
        /// alert is shown, so text shown above the alert on the page cannot satisfy a check on the
        /// alert.
        /// </summary>
        static string Alert(string screen)
        {
            var at = screen.IndexOf("-- alert:");
            return at < 0 ? "" : screen.Substring(at);
        }

        /// <summary>Runs a sign-in with the phone's Google/Facebook account set to email (none when null).</summary>
        static void WithSignInAccount(string email, string name, Action run)
        {
            // The earlier values are kept so that the finally block restores them even when run
            // throws; setting a variable to null removes it, which is how a null email models a
            // phone with no signed-in account.
            var (oldEmail, oldName) = (Environment.GetEnvironmentVariable("DORTEVEL_SIGNIN_EMAIL"), Environment.GetEnvironmentVariable("DORTEVEL_SIGNIN_NAME"));
            Environment.SetEnvironmentVariable("DORTEVEL_SIGNIN_EMAIL", email);
            Environment.SetEnvironmentVariable("DORTEVEL_SIGNIN_NAME", name);
            try { run(); }
            finally
            {
                Environment.SetEnvironmentVariable("DORTEVEL_SIGNIN_EMAIL", oldEmail);
                Environment.SetEnvironmentVariable("DORTEVEL_SIGNIN_NAME", oldName);
            }
        }

        /// <summary>
        /// A signed-in member's home: the HomePage marker, the MI NIVEL text and no alert anywhere
        /// on the screen.
        /// </summary>
        static void AssertMemberHome(string screen)
        {
            Assert.Contains("== (HomePage)", screen);
            Assert.Contains("MI NIVEL", screen);
            Assert.DoesNotContain("-- alert", screen);
        }

        [Fact]
        public void SignInWithEmailAndPasswordOpensHome()
        {
            var screen = SignIn();

            AssertMemberHome(screen);
            Assert.Contains("MIS COMPRAS", screen);
            // The stored e-mail is read through Phone.Loop.Invoke, as every app setting is in this
            // file.
            Assert.Equal(Demo, Phone.Loop.Invoke(() => AppMobileSettings.UserEmail));
        }

        [Fact]
        public void SignInAlertsForMissingOrMalformedFieldsAndShowsTheServersRefusal()
        {
            // Each failed tap leaves an alert open, and "answer Ok" closes it before the next
            // field is typed; the checks run in the order missing e-mail, malformed e-mail,
            // missing password, refused password.
            StartAtLogin();
            Assert.Contains("Falta capturar el correo", Alert(Tap("INICIA SESIÓN")));
            Do("answer Ok");

            Type("CORREO ELECTRÓNICO", "demo.dortevel.example");
            Type("CONTRASEÑA)", "Demo1234");
            Assert.Contains("El correo electrónico no es válido", Alert(Tap("INICIA SESIÓN")));
            Do("answer Ok");

            Type("CORREO ELECTRÓNICO", Demo);
            // A lone space is typed to empty the password field; the app then reports the password
            // as missing.
            Do("type " + Number("CONTRASEÑA)") + " ");
            Assert.Contains("Falta capturar la contraseña", Alert(Tap("INICIA SESIÓN")));
            Do("answer Ok");

            Type("CONTRASEÑA)", "Wrong1234");
            // A refusal from the server gives one alert holding both "Iniciar sesión en el server"
            // and the server's message, and closing it leaves the user on LoginPage.
            var alert = Alert(Tap("INICIA SESIÓN"));
            Assert.Contains("Iniciar sesión en el server", alert);
            Assert.Contains("Correo o contraseña incorrectos", alert);
            Assert.Contains("== (LoginPage)", Do("answer Ok"));
        }

        [Fact]
        public void GoogleSignInOfANewEmailCompletesTheAccountOnSaveEmailPage()
        {
            StartAtLogin();
            WithSignInAccount("nuevo@gmail.example", "Nuevo Usuario", () =>
            {
                // An e-mail the server does not know sends Google sign-in to SaveEmailPage, with
                // the account name already put in NOMBRE(S) before the user edits it.
                var screen = Tap("GOOGLE");
                Assert.Contains("(SaveEmailPage)", screen);
                Assert.Contains("entry: \"Nuevo Usuario\" (NOMBRE(S))", screen);

                Type("NOMBRE(S)", "Nuevo");
                Type("APELLIDO PATERNO", "Usuario");
                Do("date " + Number("date:") + " 1990-05-01");
                Do("pick " + Number("GÉNERO") + " Hombre");
                AssertMemberHome(Tap("GUARDAR"));
            });

            // The saved user carries the edited names, and the picked "Hombre" is stored as "H".
            var user = Phone.Server.State.FindUser("nuevo@gmail.example");
            Assert.NotNull(user);
            Assert.Equal("Nuevo", user.Nombre);
            Assert.Equal("Usuario", user.ApellidoPaterno);
            Assert.Equal("H", user.Genero);
        }

        [Fact]
        public void SocialSignInWithoutAnAccountShowsTheCancelAndFacebookSignsInAKnownUser()
        {
            StartAtLogin();
            // With both variables removed there is no phone account, so each provider's sign-in
            // ends in an alert, and Facebook's says "cancelada".
            WithSignInAccount(null, null, () =>
            {
                Assert.Contains("Inicio de sesión con google", Alert(Tap("GOOGLE")));
                Do("answer Ok");
                var alert = Alert(Tap("FACEBOOK"));
                Assert.Contains("Inicio de sesión con facebook", alert);
                Assert.Contains("cancelada", alert);
                Assert.Contains("== (LoginPage)", Do("answer Ok"));
            });

            // Facebook with an e-mail the server knows goes straight to the member home and sets
            // IsFacebookLoginIn.
            WithSignInAccount(Demo, "Daniela Ortega", () => AssertMemberHome(Tap("FACEBOOK")));
            Assert.True(Phone.Loop.Invoke(() => AppMobileSettings.IsFacebookLoginIn));

            // The session is kept on the next start.
            AssertMemberHome(Start().Screen);
        }

        [Fact]
        public void GuestHomeHasTheGuestMenuAndRegistrarmeOpensRegister()
        {
            StartAtLogin();
            // The guest home lacks MIS COMPRAS, which sets it apart from a member's home.
            var screen = Tap("ENTRA COMO INVITADO");
            Assert.Contains("== (HomePage)", screen);
            Assert.DoesNotContain("MIS COMPRAS", screen);

            // The guest stays a guest on the next start.
            screen = Start().Screen;
            Assert.Contains("== (HomePage)", screen);
            Assert.DoesNotContain("MIS COMPRAS", screen);

            // The guest menu offers Registrarme in place of Perfil.
            screen = Do("menu");
            Assert.Contains("Cerrar sesión", screen);
            Assert.Contains("Registrarme", screen);
            Assert.DoesNotContain("Perfil", screen);

            Assert.Contains("== (RegisterPage)", Tap("Registrarme"));
        }

        [Fact]
        public void RegisterRefusesAUsedEmailAndARegisteredUserSignsIn()
        {
            StartAtLogin();
            Tap("CREA TU CUENTA");
            Type("NOMBRE(S)", "Ana");
            Type("APELLIDO PATERNO", "López");
            Do("date " + Number("date:") + " 1995-03-02");
            Do("pick " + Number("GÉNERO") + " Mujer");
            // Demo is already registered, so this first attempt is refused and RegisterPage stays
            // open.
            Type("CORREO ELECTRÓNICO", Demo);
            Type("(CONTRASEÑA)", "Clave1234");
            Type("CONFIRMA TU CONTRASEÑA", "Clave1234");
            Assert.Contains("Ya existe una cuenta registrada con ese correo", Alert(Tap("REGISTRARME")));
            Assert.Contains("== (RegisterPage)", Do("answer Ok"));

            // Only the e-mail is typed again: the test relies on the other fields keeping their
            // values after the refusal.
            Type("CORREO ELECTRÓNICO", "ana@correo.example");
            Assert.Contains("Registro exitoso", Alert(Tap("REGISTRARME")));
            Assert.Contains("== (LoginPage)", Do("answer Ok"));
            Assert.Equal("Ana", Phone.Server.State.FindUser("ana@correo.example").Nombre);

            // After registering the app is on LoginPage, and the new account signs in with the
            // password chosen at registration.
            Type("CORREO ELECTRÓNICO", "ana@correo.example");
            Type("CONTRASEÑA)", "Clave1234");
            AssertMemberHome(Tap("INICIA SESIÓN"));
        }

        [Fact]
        public void ForgotPasswordAsksForTheEmailThenMailsTheCode()
        {
            StartAtLogin();
            Assert.Contains("== (RecoverPasswordPage)", Tap("¿OLVIDASTE TU CONTRASEÑA?"));
            Assert.Contains("Falta capturar el correo", Alert(Tap("ENVIAR")));
            Do("answer Ok");

            Type("CORREO ELECTRÓNICO", Demo);
            var screen = Tap("ENVIAR");
            Assert.Contains("LE ENVIAMOS UN CORREO", screen);
            // The mail is checked on the server state: exactly one went to Demo, and it carries a
            // non-empty code.
            var mail = Assert.Single(Phone.Server.State.Mails, m => m.To == Demo);
            Assert.False(string.IsNullOrEmpty(mail.Code));
        }

        [Fact]
        public void RecoveredAccountTakesOnlyTheMailedCodeAndTheNewPasswordSignsIn()
        {
            StartAtLogin();
            Assert.Contains("== (RecoverAccountPage)", Tap("RECUPERA TU CUENTA"));
            Type("CORREO ELECTRÓNICO", Demo);
            Tap("ENVIAR");
            Tap("OK");
            Assert.Contains("== (CodeChangePasswordPage)", Tap("Escribe el código"));

            // The code of the newest mail to Demo is the valid one.
            var code = Phone.Server.State.Mails.Last(m => m.To == Demo).Code;
            // A code sure to differ from the mailed one: 111111 when the mailed code is 000000,
            // else 000000; fields 2, 3 and 5 are addressed by number rather than by label.
            Do("type 2 " + (code == "000000" ? "111111" : "000000"));
            Do("type 3 Nueva1234");
            Do("type 5 Nueva1234");
            Assert.Contains("El código no es válido", Alert(Tap("RESTABLECER")));
            Do("answer Ok");
            // The refused code left the password as it was.
            Assert.Equal("Demo1234", Phone.Server.State.FindUser(Demo).Password);

            Do("type 2 " + code);
            Assert.Contains("Cambio de contraseña exitoso", Alert(Tap("RESTABLECER")));
            Assert.Contains("== (LoginPage)", Do("answer Ok"));

            Type("CORREO ELECTRÓNICO", Demo);
            Type("CONTRASEÑA)", "Nueva1234");
            AssertMemberHome(Tap("INICIA SESIÓN"));
        }

        [Fact]
        public void TheResetPasswordFlagOpensCodeChangePasswordFromLoginOnce()
        {
            StartAtLogin();
            Tap("¿OLVIDASTE TU CONTRASEÑA?");
            // The flag is set while RecoverPasswordPage is open, so going back to LoginPage is
            // what opens CodeChangePasswordPage; the flag reads false afterwards, which is the
            // "once" in the name.
            Phone.Loop.Invoke(() => AppSettings.SetBoleanProperty("ResetPassword", true));

            Assert.Contains("== (CodeChangePasswordPage)", Do("back"));
            Assert.False(Phone.Loop.Invoke(() => AppSettings.GetBoleanProperty("ResetPassword")));
        }

        [Fact]
        public void ProfileShowsTheUserSavesAnEditAndOpensTheBundledDocuments()
        {
            SignIn();
            Do("menu");
            var screen = Tap("Perfil");
            Assert.Contains("== (ProfilePage)", screen);
            Assert.Contains("entry: \"Daniela\" (Nombre(s))", screen);
            Assert.Contains("entry: \"Ortega Vela\" (Apellido(s))", screen);
            Assert.Contains(Demo, screen);

            // "Ortega Luna" in Apellido(s) is saved split at the space: ApellidoPaterno "Ortega",
            // ApellidoMaterno "Luna".
            Type("Nombre(s)", "Dani");
            Type("Apellido(s)", "Ortega Luna");
            Tap("Guardar");

            var user = Phone.Server.State.FindUser(Demo);
            Assert.Equal("Dani", user.Nombre);
            Assert.Equal("Ortega", user.ApellidoPaterno);
            Assert.Equal("Luna", user.ApellidoMaterno);

            // The privacy notice and the terms open in WeldevanContentPage, whose screen text
            // holds the bundled HTML with its title tag.
            screen = Tap("Aviso de Privacidad");
            Assert.Contains("== (WeldevanContentPage)", screen);
            Assert.Contains("<title>Aviso de Privacidad</title>", screen);
            Do("back");
            Assert.Contains("<title>Términos y Condiciones</title>", Tap("Términos y Condiciones"));
        }

        [Fact]
        public void ChangePasswordFromProfileThenSignInWithTheNewOne()
        {
            SignIn();
            Do("menu");
            Tap("Perfil");
            Assert.Contains("== (ChangePasswordPage)", Tap("Cambiar contraseña"));
            Type("Contraseña Actual", "Demo1234");
            Type("(Contraseña)", "Nueva1234");
            Type("Repetir Contraseña", "Nueva1234");
            Assert.Contains("Contraseña Actualizada", Alert(Tap("Actualizar")));
            Do("answer Ok");
            Assert.Equal("Nueva1234", Phone.Server.State.FindUser(Demo).Password);

            // After the password change, CERRAR SESIÓN returns to LoginPage with IsLogin cleared.
            Assert.Contains("== (LoginPage)", Tap("CERRAR SESIÓN"));
            Assert.False(Phone.Loop.Invoke(() => AppMobileSettings.IsLogin));
            Type("CORREO ELECTRÓNICO", Demo);
            Type("CONTRASEÑA)", "Nueva1234");
            AssertMemberHome(Tap("INICIA SESIÓN"));
        }

        [Fact]
        public void MiTarjetaOpensTheCardPage()
        {
            SignIn();
            Do("menu");
            var screen = Tap("Mi tarjeta");
            Assert.Contains("== (CardPage)", screen);
            Assert.Contains("TARJETA", screen);
        }

        [Fact]
        public void SettingsOpensFaqTermsAndPrivacyComposesTheHelpMailAndLogsOut()
        {
            SignIn();
            Do("menu");
            Assert.Contains("== (SettingsPage)", Tap("Configuración"));

            Assert.Contains("PREGUNTAS FRECUENTES", Tap("Preguntas frecuentes"));
            Do("back");
            Assert.Contains("TÉRMINOS Y CONDICIONES", Tap("Términos y condiciones"));
            Do("back");
            var screen = Tap("Aviso de privacidad");
            Assert.Contains("(PrivacyPage)", screen);
            Do("back");

            Tap("Mesa de ayuda");
            // The composed mail's report appears in the text Tap returns, with the help desk
            // address as recipient.
            Assert.Contains("mail composed to mesadeayuda@cafeteria.example", Tap("Enviar correo"));

            Assert.Contains("== (LoginPage)", Tap("Cerrar sesión"));
            Assert.False(Phone.Loop.Invoke(() => AppMobileSettings.IsLogin));
        }

        [Fact]
        public void RemoveAccountDeletesTheUserAndLogsOut()
        {
            SignIn();
            Do("menu");
            Tap("Configuración");
            Assert.Contains("(RemoveAccountPopupPage)", Tap("Eliminar cuenta"));

            // Confirming in the popup deletes the user on the server and returns to LoginPage,
            // which shows the success message.
            var screen = Tap("ELIMINAR CUENTA");
            Assert.Contains("== (LoginPage)", screen);
            Assert.Contains("Cuenta eliminada con éxito", screen);
            Assert.Null(Phone.Server.State.FindUser(Demo));
        }
    }
}
