// Plain stand-in for the phone: the sign-in SDKs (002: FacebookManagerImpl, GoogleManagerImpl,
// AppleSignInServiceAndroid, AuthFirebaseManagerImpl). There is no Facebook/Google account on this
// phone unless env DORTEVEL_SIGNIN_EMAIL (and optionally DORTEVEL_SIGNIN_NAME, "First Last") names
// one: then a sign-in hands back that identity, else it reports the cancel the way 002 does.
// Firebase Auth signs in the Google/Facebook identity; its tokens are "standin:<provider>:<email>".
using System;
using System.Threading.Tasks;
using Dortevel.Model;
using Dortevel.Services;
using LanbeLia.Models;
using LanbeLia.Services;
using Xamarin.AppleSignIn;

namespace Dortevel.Host
{
    static class Account
    {
        public static string Email => Environment.GetEnvironmentVariable("DORTEVEL_SIGNIN_EMAIL");
        public static string Name => Environment.GetEnvironmentVariable("DORTEVEL_SIGNIN_NAME") ?? Email?.Split('@')[0] ?? "";
        public static string First => Name.Split(' ')[0];
        public static string Last => Name.Contains(" ") ? Name.Substring(Name.IndexOf(' ') + 1) : "";
        public static string Id(string email) => "id" + (uint)email.ToLowerInvariant().GetHashCode();
        public static string Token(string provider, string email) => $"standin:{provider}:{email}";

        public static string EmailOf(string token)
        {
            var parts = (token ?? "").Split(':');
            return parts.Length == 3 && parts[0] == "standin" ? parts[2] : null;
        }
    }

    sealed class FacebookSignIn : IFacebookManager
    {
        public void Login(Action<FacebookUser, string> onLoginComplete)
        {
            var email = Account.Email;
            if (string.IsNullOrEmpty(email))
                onLoginComplete?.Invoke(null, "Inicio de sesión con facebook cancelada");
            else
                onLoginComplete?.Invoke(new FacebookUser(Account.Id(email), Account.Token("facebook", email), Account.First, Account.Last, email, ""), string.Empty);
        }

        public void Logout() { }
        public void LogEvent(string eventName) { }
        public void LogEvent(FacebookEventType eventType) { }
    }

    sealed class GoogleSignIn : IGoogleManager
    {
        public void LogIn(Action<GoogleUser, string> OnLoginComplete)
        {
            var email = Account.Email;
            if (string.IsNullOrEmpty(email))
            {
                OnLoginComplete?.Invoke(null, "Error en inicio de sesión con google");
                return;
            }
            OnLoginComplete?.Invoke(new GoogleUser
            {
                Id = Account.Id(email),
                IdToken = Account.Token("google", email),
                DisplayName = Account.Name,
                GivenName = Account.First,
                FamilyName = Account.Last,
                Email = email,
                AccountName = email,
                AccountType = "com.google",
                PhotoUrl = ""
            }, "");
        }

        public void LogOut(Action<string> OnLogoutComplete) => OnLogoutComplete?.Invoke("SignOut");
    }

    /// <summary>As on Android (002), Sign in with Apple is not offered.</summary>
    sealed class AppleSignIn : IAppleSignInService
    {
        public bool IsAvailable => false;
        public bool Callback(string url) => false;
        public Task<AppleSignInCredentialState> GetCredentialStateAsync(string userId) => Task.FromResult(AppleSignInCredentialState.Unknown);

        public Task SignInAsync(Action<AppleAccount, string> OnCompleted)
        {
            var email = Account.Email;
            OnCompleted?.Invoke(string.IsNullOrEmpty(email) ? null
                : new AppleAccount { UserId = Account.Id(email), Email = email, Idtoken = Account.Token("apple", email), AccessToken = Account.Token("apple", email) }, "");
            return Task.CompletedTask;
        }
    }

    sealed class FirebaseAuth : IAuthFirebaseManager
    {
        /// <summary>
        /// The signed-in user lives in a static field, so every instance shares it and it lasts
        /// only while the process runs, unlike Firebase Auth, which keeps the session on the device
        /// between launches.
        /// </summary>
        static FirebaseUser current;

        public string CurrentUserId => current?.Id;
        public string CurrentUserEmail => current?.Email;
        public string CurrentUserDisplayname => current?.DisplayName;
        public string CurrentUserPhotoUrl => current?.PhotoUrl;
        public bool HasCurrentUser => current != null;

        public bool LogOut() { current = null; return true; }
        public Task<bool> LogOutAsync() => Task.FromResult(LogOut());

        static FirebaseLoginResponse SignIn(string email, string provider, FirebaseUserType type)
        {
            if (string.IsNullOrEmpty(email)) return FirebaseLoginResponse.CreateResponse("Error");
            var token = Account.Token("firebase", email);
            current = new FirebaseUser
            {
                UserType = type,
                ProviderId = provider,
                Id = Account.Id(email),
                IdToken = token,
                AccessToken = token,
                Email = email,
                DisplayName = Account.Email == email ? Account.Name : null,
            };
            return FirebaseLoginResponse.CreateResponse(current);
        }

        // No 001 code registers, signs in by e-mail or edits the profile here.
        public void RegisterWithEmailAndPassword(string email, string password, Action<FirebaseLoginResponse> OnCompleted = null) { }
        public Task RegisterWithEmailAndPasswordAsync(string email, string password, Action<FirebaseLoginResponse> OnCompleted = null) => Task.CompletedTask;
        public Task UpdateCurrentUserInformation(string displayName = "", string photoUrl = "", Action<bool> OnCompleted = null) => Task.CompletedTask;
        public void LoginWithEmailAndPassword(string email, string password, Action<FirebaseLoginResponse> OnCompleted) { }
        public Task LoginWithEmailAndPasswordAsync(string email, string password, Action<FirebaseLoginResponse> OnCompleted) => Task.CompletedTask;

        public void LoginWithGoogle(string idToken, string accessToken = null, Action<FirebaseLoginResponse> OnCompleted = null)
            => LoginWithGoogleAsync(idToken, accessToken, OnCompleted);

        public Task LoginWithGoogleAsync(string idToken, string accessToken = null, Action<FirebaseLoginResponse> OnCompleted = null)
        {
            OnCompleted?.Invoke(SignIn(Account.EmailOf(idToken), "google.com", FirebaseUserType.Google));
            return Task.CompletedTask;
        }

        public void LoginWithFacebook(string accessToken, Action<FirebaseLoginResponse> OnCompleted = null)
            => LoginWithFacebookAsync(accessToken, OnCompleted);

        public Task LoginWithFacebookAsync(string accessToken, Action<FirebaseLoginResponse> OnCompleted = null)
        {
            OnCompleted?.Invoke(SignIn(Account.EmailOf(accessToken), "facebook.com", FirebaseUserType.Facebook));
            return Task.CompletedTask;
        }

        // As on Android (002), the Apple forms do nothing.
        public void LoginWithApple(string idToken, string accessToken, Action<FirebaseLoginResponse> OnCompleted = null) { }
        public Task LoginWithAppleAsync(string idToken, string accessToken, Action<FirebaseLoginResponse> OnCompleted = null) => Task.CompletedTask;

        /// <summary>
        /// Firebase Auth gives a signed JWT here; this stub returns standin:firebase:&lt;email&gt;,
        /// or an empty string when nobody is signed in.
        /// </summary>
        public Task<string> GetCurrentUserIdToken() => Task.FromResult(current == null ? "" : Account.Token("firebase", current.Email));
    }
}
