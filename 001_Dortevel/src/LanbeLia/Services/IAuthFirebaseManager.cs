/*
 * Defines the authentication contract: read-only current-user properties plus sign-out,
 * registration, profile update, sign-in and token calls. Most of these come as a blocking method
 * with a Task-returning Async twin. Sign-in and registration report their outcome through an
 * Action<FirebaseLoginResponse> callback, not through a return value.
 */
using LanbeLia.Models;
using System.Threading.Tasks;

namespace LanbeLia.Services 
{
    public interface IAuthFirebaseManager
    {
        string CurrentUserId { get; }
        string CurrentUserEmail { get; }
        string CurrentUserDisplayname { get; }
        string CurrentUserPhotoUrl { get; }

        /// <summary>
        /// Reports whether a user is signed in, so callers can check before reading the CurrentUser
        /// properties.
        /// </summary>
        bool HasCurrentUser { get; }

        bool LogOut();
        Task<bool> LogOutAsync();

        void RegisterWithEmailAndPassword(string email, string password,
            System.Action<FirebaseLoginResponse> OnCompleted = null);

        Task RegisterWithEmailAndPasswordAsync(string email, string password,
            System.Action<FirebaseLoginResponse> OnCompleted = null);

        /// <summary>
        /// Returns a Task but reports success only through the optional bool callback. The
        /// empty-string defaults let a caller pass just one of the two fields.
        /// </summary>
        Task UpdateCurrentUserInformation(string displayName = "",
       string photoUrl = "", System.Action<bool> OnCompleted = null);

        /// <summary>
        /// Unlike the other sign-in methods, this callback has no default value, so every caller
        /// must supply it.
        /// </summary>
        void LoginWithEmailAndPassword(string email, string password,
            System.Action<FirebaseLoginResponse> OnCompleted);

        Task LoginWithEmailAndPasswordAsync(string email, string password,
           System.Action<FirebaseLoginResponse> OnCompleted);

        void LoginWithGoogle(string idToken, string accessToken = null,
            System.Action<FirebaseLoginResponse> OnCompleted = null);

        Task LoginWithGoogleAsync(string idToken, string accessToken = null,
           System.Action<FirebaseLoginResponse> OnCompleted = null);

        void LoginWithFacebook(string accessToken,
           System.Action<FirebaseLoginResponse> OnCompleted = null);

        Task LoginWithFacebookAsync(string accessToken,
          System.Action<FirebaseLoginResponse> OnCompleted = null);

        void LoginWithApple(string idToken, string accessToken,
           System.Action<FirebaseLoginResponse> OnCompleted = null);

        Task LoginWithAppleAsync(string idToken, string accessToken,
                  System.Action<FirebaseLoginResponse> OnCompleted = null);

        /// <summary>
        /// Offered only as an async method, with no blocking version.
        /// </summary>
        Task<string> GetCurrentUserIdToken();
    }
}
