/*
 * Implements the app's authentication service on Android on top of Firebase Auth, and registers
 * itself with the Xamarin.Forms DependencyService so shared code can resolve it. The current-user
 * properties read FirebaseAuth.Instance on every access, so they reflect whoever is signed in at
 * that moment. Register and each login method come in two forms. The callback form starts the
 * Firebase task and hands an AuthenticationListener the job of reporting the outcome. The Async
 * form awaits the call, fetches a fresh ID token and builds the FirebaseUser itself. Exceptions
 * raised inside these methods are caught and passed to OnCompleted as an error response rather
 * than thrown to the caller.
 */
using Firebase.Auth;

using LanbeLia.Models;
using LanbeLia.Services;

using System;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(LanbeLia.Droid.Services.AuthFirebaseManagerImpl))]

namespace LanbeLia.Droid.Services
{
    /// <summary>
    /// Stateless apart from the shared FirebaseAuth.Instance singleton, so several instances of
    /// this class all see the same signed-in user.
    /// </summary>
    public class AuthFirebaseManagerImpl : IAuthFirebaseManager
    {
        /// <summary>
        /// False both when no FirebaseAuth instance is available and when nobody is signed in; the
        /// null-conditional chain avoids a NullReferenceException in either case.
        /// </summary>
        public bool HasCurrentUser => FirebaseAuth.Instance?.CurrentUser != null;

        /// <summary>
        /// Returns null when no user is signed in; the same holds for the email, display name and
        /// photo URL properties below.
        /// </summary>
        public string CurrentUserId => FirebaseAuth.Instance?.CurrentUser?.Uid;

        public string CurrentUserEmail => FirebaseAuth.Instance?.CurrentUser?.Email;

        public string CurrentUserDisplayname => FirebaseAuth.Instance?.CurrentUser?.DisplayName;

        /// <summary>
        /// PhotoUrl is an Android Uri and is turned into a string here; the result is null when the
        /// user has no photo set.
        /// </summary>
        public string CurrentUserPhotoUrl => FirebaseAuth.Instance?.CurrentUser?.PhotoUrl?.ToString();

        /// <summary>
        /// Signs out on the calling thread and returns false only when SignOut throws.
        /// </summary>
        public bool LogOut()
        {
            try
            {
                FirebaseAuth.Instance.SignOut();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> LogOutAsync()
        {
            try
            {
                // Runs SignOut on a thread-pool thread; an exception thrown there surfaces at the
                // await and lands in the catch below.
                await Task.Run(() => FirebaseAuth.Instance.SignOut());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// OnCompleted is optional; when it is null, neither the listener nor the catch below
        /// reports anything.
        /// </summary>
        public void RegisterWithEmailAndPassword(string email, string password, Action<FirebaseLoginResponse> OnCompleted = null)
        {
            try
            {
                // AddOnCompleteListener returns at once. The outcome arrives later through the
                // listener, which builds the user from FirebaseAuth.Instance.CurrentUser and sets
                // no tokens.
                FirebaseAuth.Instance.CreateUserWithEmailAndPassword(email, password).AddOnCompleteListener(new AuthenticationListener(OnCompleted, AuthenticationTypes.Register));
            }
            catch (Exception e)
            {
                // Only exceptions thrown while starting the call land here; a failed Firebase task
                // is reported by the listener's error branch instead.
                OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse($"Error: {e.Message}"));
            }
        }

        public async Task RegisterWithEmailAndPasswordAsync(string email, string password, Action<FirebaseLoginResponse> OnCompleted = null)
        {
            try
            {
                var result = await FirebaseAuth.Instance.CreateUserWithEmailAndPasswordAsync(email, password);

                // A null result, or a result with no user, gets a bare "Error" message with no
                // detail.
                if (result?.User != null)
                {
                    // Passing true forces Firebase to refresh the ID token rather than reuse a
                    // cached one. If this step throws, the catch reports an error even though the
                    // account was created by the preceding call.
                    var idtoken = await result.User.GetIdTokenAsync(true);
                    // Unlike the login methods, ProviderId here comes from the user object rather
                    // than from AdditionalUserInfo, and AccessToken is left unset.
                    OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse(new LanbeLia.Models.FirebaseUser
                    {
                        UserType = FirebaseUserType.Firebase,
                        ProviderId = result.User.ProviderId,
                        Id = result.User.Uid,
                        IdToken = idtoken.Token,
                        Email = result.User.Email,
                        DisplayName = result.User.DisplayName,
                        PhoneNumber = result.User.PhoneNumber,
                        PhotoUrl = result.User?.PhotoUrl?.ToString()
                    }));
                }
                else
                    OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse($"Error"));
            }
            catch (Exception ex)
            {
                OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse($"Error:{ex.Message}"));
            }
        }

        /// <summary>
        /// When both arguments are empty or whitespace, the whole block is skipped and OnCompleted
        /// is not invoked at all.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateCurrentUserInformation(string displayName = "", string photoUrl = "", Action<bool> OnCompleted = null)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(displayName) || !string.IsNullOrWhiteSpace(photoUrl))
                {
                    // Only the non-blank fields are set on the builder. For example, passing just
                    // a photoUrl leaves the display name out of the request.
                    var profileUpdates = new UserProfileChangeRequest.Builder();

                    if (!string.IsNullOrWhiteSpace(displayName))
                        profileUpdates.SetDisplayName(displayName);

                    if (!string.IsNullOrWhiteSpace(photoUrl))
                        profileUpdates.SetPhotoUri(Android.Net.Uri.Parse(photoUrl));

                    var request = profileUpdates.Build();

                    // Awaiting the result of a null-conditional chain throws when there is no
                    // current user; the catch below turns that into a false result.
                    await FirebaseAuth.Instance?.CurrentUser?.UpdateProfileAsync(request);
                    // Reports true only after the profile update has been awaited without
                    // throwing.
                    OnCompleted?.Invoke(true);
                }
            }
            catch (Exception) { OnCompleted?.Invoke(false); }
        }

        /// <summary>
        /// OnCompleted has no default here, but it is still null-checked before every invocation.
        /// </summary>
        public void LoginWithEmailAndPassword(string email, string password, Action<FirebaseLoginResponse> OnCompleted)
        {
            try
            {
                FirebaseAuth.Instance.SignInWithEmailAndPassword(email, password).AddOnCompleteListener(new AuthenticationListener(OnCompleted, AuthenticationTypes.EmailPassword));
            }
            catch (Exception e)
            {
                OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse($"Error:{e.Message}"));
            }
        }

        public async System.Threading.Tasks.Task LoginWithEmailAndPasswordAsync(string email, string password, Action<FirebaseLoginResponse> OnCompleted)
        {
            try
            {
                var result = await FirebaseAuth.Instance.SignInWithEmailAndPasswordAsync(email, password);

                // A null result, or a result with no user, is treated the same as a failed
                // sign-in.
                if (result != null && result.User != null)
                {
                    var idtoken = await result.User.GetIdTokenAsync(true);
                    // AccessToken and IdToken both receive the same freshly fetched Firebase ID
                    // token; ProviderId is read from AdditionalUserInfo and may be null.
                    OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse(new LanbeLia.Models.FirebaseUser
                    {
                        UserType = FirebaseUserType.Firebase,
                        ProviderId = result.AdditionalUserInfo?.ProviderId,
                        Id = result.User.Uid,
                        AccessToken = idtoken?.Token,
                        IdToken = idtoken?.Token,
                        Email = result.User.Email,
                        DisplayName = result.User.DisplayName,
                        PhoneNumber = result.User.PhoneNumber,
                        PhotoUrl = result.User?.PhotoUrl?.ToString()
                    }));
                }
                else
                    OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse($"Error"));
            }
            catch (Exception ex)
            {
                OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse($"Error:{ex.Message}"));
            }
        }

        /// <summary>
        /// Builds a Firebase credential from the Google ID token, plus the access token when one is
        /// given.
        /// </summary>
        public void LoginWithGoogle(string idToken, string accessToken = null, Action<FirebaseLoginResponse> OnCompleted = null)
        {
            try
            {
                var credential = GoogleAuthProvider.GetCredential(idToken, accessToken);

                // A null credential is reported as a bare "Error"; otherwise the listener tagged
                // Google reports the outcome.
                if (credential != null)
                    FirebaseAuth.Instance.SignInWithCredential(credential).AddOnCompleteListener(new AuthenticationListener(OnCompleted, AuthenticationTypes.Google));
                else
                    OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse($"Error"));
            }
            catch (Exception e)
            {
                OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse($"Error: {e.Message}"));
            }
        }

        /// <summary>
        /// Follows the same path as LoginWithEmailAndPasswordAsync, except that the credential is
        /// exchanged through SignInWithCredentialAsync.
        /// </summary>
        public async System.Threading.Tasks.Task LoginWithGoogleAsync(string idToken, string accessToken = null, Action<FirebaseLoginResponse> OnCompleted = null)
        {
            try
            {
                var credential = GoogleAuthProvider.GetCredential(idToken, accessToken);

                if (credential != null)
                {
                    var result = await FirebaseAuth.Instance.SignInWithCredentialAsync(credential);

                    if (result != null && result.User != null)
                    {
                        var idtoken = await result.User.GetIdTokenAsync(true);

                        OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse(new LanbeLia.Models.FirebaseUser
                        {
                            UserType = FirebaseUserType.Firebase,
                            ProviderId = result.AdditionalUserInfo?.ProviderId,
                            Id = result.User.Uid,
                            AccessToken = idtoken?.Token,
                            IdToken = idtoken?.Token,
                            Email = result.User.Email,
                            DisplayName = result.User.DisplayName,
                            PhoneNumber = result.User.PhoneNumber,
                            PhotoUrl = result.User?.PhotoUrl?.ToString()
                        }));
                    }
                    else
                        OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse($"Error"));
                }
                else
                    OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse($"Error"));
            }
            catch (Exception ex)
            {
                OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse($"Error: {ex.Message}"));
            }
        }

        /// <summary>
        /// Facebook credentials need only the access token.
        /// </summary>
        public void LoginWithFacebook(string accessToken, Action<FirebaseLoginResponse> OnCompleted = null)
        {
            try
            {
                var credential = FacebookAuthProvider.GetCredential(accessToken);

                if (credential != null)
                    FirebaseAuth.Instance.SignInWithCredential(credential).AddOnCompleteListener(new AuthenticationListener(OnCompleted, AuthenticationTypes.Facebook));
                else
                    OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse($"Error"));
            }
            catch (Exception e)
            {
                OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse($"Error: {e.Message}"));
            }
        }

        /// <summary>
        /// Mirrors LoginWithGoogleAsync, but builds a Facebook credential instead.
        /// </summary>
        public async System.Threading.Tasks.Task LoginWithFacebookAsync(string accessToken, Action<FirebaseLoginResponse> OnCompleted = null)
        {
            try
            {
                var credential = FacebookAuthProvider.GetCredential(accessToken);

                if (credential != null)
                {
                    var result = await FirebaseAuth.Instance.SignInWithCredentialAsync(credential);

                    if (result != null && result.User != null)
                    {
                        var idtoken = await result.User.GetIdTokenAsync(true);

                        OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse(new LanbeLia.Models.FirebaseUser
                        {
                            UserType = FirebaseUserType.Firebase,
                            ProviderId = result.AdditionalUserInfo?.ProviderId,
                            Id = result.User.Uid,
                            AccessToken = idtoken?.Token,
                            IdToken = idtoken?.Token,
                            Email = result.User.Email,
                            DisplayName = result.User.DisplayName,
                            PhoneNumber = result.User.PhoneNumber,
                            PhotoUrl = result.User?.PhotoUrl?.ToString()
                        }));
                    }
                    else
                        OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse($"Error"));
                }
                else
                    OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse($"Error"));
            }
            catch (Exception ex)
            {
                OnCompleted?.Invoke(FirebaseLoginResponse.CreateResponse($"Error: {ex.Message}"));
            }
        }

        public void LoginWithApple(string idToken, string accessToken, Action<FirebaseLoginResponse> OnCompleted = null)
        {

        }

        public async System.Threading.Tasks.Task LoginWithAppleAsync(string idToken, string accessToken, Action<FirebaseLoginResponse> OnCompleted = null)
        {

        }

        public async System.Threading.Tasks.Task SendEmailVerifiationAsync()
        {

        }

        /// <summary>
        /// Returns an empty string in every failing case: no signed-in user, a null token, or any
        /// exception. Callers cannot tell these cases apart.
        /// </summary>
        public async Task<string> GetCurrentUserIdToken()
        {
            try
            {
                // With no current user the awaited expression is null, and awaiting it throws. The
                // catch swallows that exception, so the method falls through to the final return.
                var result = await FirebaseAuth.Instance?.CurrentUser?.GetIdTokenAsync(true);

                // A token object with a null Token also yields an empty string.
                return result?.Token ?? "";
            }
            catch (Exception) { }

            return "";
        }
    }
}
