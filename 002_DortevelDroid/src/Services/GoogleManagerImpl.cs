/*
 * Signs in and out with Google through GoogleApiClient and Auth.GoogleSignInApi. LogIn stores the
 * caller's callback and starts the sign-in activity from MainActivity. The activity result must be
 * passed to the static OnActivityResult, which hands the parsed result to OnAuthCompleted on the
 * current Instance. OnAuthCompleted then invokes the stored callback with a GoogleUser or an error
 * message. The client and Instance are static, so the most recently constructed object receives
 * every result.
 */
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Auth.Api;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.OS;
using Dortevel.Droid.Services;
using System;
using System.Runtime;
using System.Text;
using System.Threading.Tasks;
using static Android.Gms.Auth.Api.SignIn.GoogleSignInStatusCodes;
using static Android.Gms.Common.Apis.AvailabilityException;
using Dortevel.Model;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(Dortevel.Droid.Services.GoogleManagerImpl))]

namespace Dortevel.Droid.Services
{
    public class GoogleManagerImpl : Java.Lang.Object, Dortevel.Services.IGoogleManager, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener
    {
        /// <summary>
        /// This request code links the activity result back here, and OnActivityResult ignores any
        /// other code.
        /// </summary>
        public const int GOOGLE_SIGNIN_REQUEST = 1199;
        /// <summary>
        /// Set by LogIn and read by the result and connection handlers. A later LogIn replaces it.
        /// </summary>
        System.Action<GoogleUser, string> _onLoginComplete;
        System.Action<string> _onLogoutComplete;

        static GoogleApiClient _googleApiClient;
        public static GoogleApiClient GoogleApiClient
        {
            get
            {
                // The client is built on first access and reused after that. It captures
                // MainActivity.Instance and Instance at that moment, so the activity must exist
                // before first use.
                if (_googleApiClient != null)
                    return _googleApiClient;

                // requestIdToken = true
                var googleSignInOptions = new GoogleSignInOptions.Builder(GoogleSignInOptions.DefaultSignIn)
                    .RequestIdToken(Application.Context.Resources.GetString(Resource.String.default_web_client_id))
                    .RequestEmail()
                    .Build();

                // Whatever Instance is at build time becomes the permanent connection listener.
                // Objects created later do not replace it.
                _googleApiClient = new GoogleApiClient.Builder(MainActivity.Instance)
                    .AddConnectionCallbacks(Instance)
                    .AddOnConnectionFailedListener(Instance)
                    .AddApi(Auth.GOOGLE_SIGN_IN_API, googleSignInOptions)
                    .AddScope(new Scope("profile"))
                    .Build();
                return _googleApiClient;
            }
        }

        public static GoogleManagerImpl Instance { get; private set; }

        public GoogleManagerImpl()
        {
            // Instance is assigned before GoogleApiClient is first touched, so the lazy builder
            // registers this object.
            Instance = this;

            // Signs out an account left on an already connected client. The result is not awaited.
            if (GoogleApiClient.IsConnected)
                Auth.GoogleSignInApi.SignOut(GoogleApiClient);
        }

        public void LogIn(System.Action<GoogleUser, string> OnLoginComplete)
        {
            _onLoginComplete = OnLoginComplete;
            var signInIntent = Auth.GoogleSignInApi.GetSignInIntent(GoogleApiClient);
            // The sign-in result returns as an activity result for GOOGLE_SIGNIN_REQUEST, not
            // through the connection callbacks. Connect only ensures the client is connected.
            MainActivity.Instance.StartActivityForResult(signInIntent, GOOGLE_SIGNIN_REQUEST);

            if (!GoogleApiClient.IsConnected)
                GoogleApiClient.Connect();
        }

        public async void LogOut(System.Action<string> OnLogoutComplete)
        {
			_onLogoutComplete = OnLogoutComplete;

            // Callers cannot await this method. The callback gets "SignOut" whenever no exception
            // occurs, even if the client was not connected. Disconnect runs only after a sign-out
            // that reports success.
            await Task.Run(async delegate
            {
                try
                {
                    if (GoogleApiClient.IsConnected)
                    {
                        var result = await Auth.GoogleSignInApi.SignOut(GoogleApiClient);
                        if (result != null && result.Status.IsSuccess)
                        {
                            GoogleApiClient.Disconnect();
                        }
                    }
                    _onLogoutComplete?.Invoke("SignOut");
                }
                catch (Exception ex)
                {
                    _onLogoutComplete?.Invoke(ex.Message);
                    Console.Error.WriteLine(ex.StackTrace);
                }
            });

        }

        public async void OnConnected(Bundle connectionHint)
        {
           
        }

        /// <summary>
        /// A suspended connection is reported to the login callback as a cancelled sign-in.
        /// </summary>
        public void OnConnectionSuspended(int cause)
        {
            _onLoginComplete?.Invoke(null, "Inicio de sesión con google cancelada");
        }

        public void OnConnectionFailed(ConnectionResult result)
        {
            _onLoginComplete?.Invoke(null, "Error en el inicio de sesión con google");
        }

        /// <summary>
        /// On success the callback gets a GoogleUser with an empty message. Otherwise it gets null
        /// with the status message or a fixed message, and exceptions also produce the fixed
        /// message.
        /// </summary>
        public async void OnAuthCompleted(GoogleSignInResult result)
        {
            try
            {
                if (result.IsSuccess)
                {
                    var googleSignInAccount = result.SignInAccount;
                    if (googleSignInAccount != null)
                    {

                        var googleUser=new GoogleUser
                        {
                            Id = googleSignInAccount?.Id,
                            IdToken = googleSignInAccount?.IdToken,
                            DisplayName = googleSignInAccount?.DisplayName,
                            FamilyName = googleSignInAccount?.FamilyName,
                            GivenName = googleSignInAccount?.GivenName,
                            Email = googleSignInAccount?.Email,
                            ServerAuthCode = googleSignInAccount?.ServerAuthCode,
                            AccountName = googleSignInAccount?.Account?.Name,
                            AccountType = googleSignInAccount?.Account?.Type,
                            PhotoUrl = googleSignInAccount?.PhotoUrl != null ? googleSignInAccount?.PhotoUrl?.ToString() : ""
                        };
                        try
                        {
                            // Clears the client's chosen account and reconnects. Errors here are
                            // swallowed, so the callback below still fires.
                            if (GoogleApiClient.IsConnected)
                            {
                                var result1 = await GoogleApiClient.ClearDefaultAccountAndReconnect();
                                if (result1 != null)
                                {
                                    var a = result1.Status.IsSuccess;
                                }

                            }
                        }
                        catch (Exception)
                        {
                        }
                        // The user is delivered before returning, so the fallback error below is
                        // not also sent.
                        _onLoginComplete?.Invoke(googleUser, "");
                        googleUser = null;
                        return;
                    }
                    _onLoginComplete?.Invoke(null, "Error en inicio de sesión con google");
                    
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(result.Status?.StatusMessage))
                        _onLoginComplete?.Invoke(null, result.Status.StatusMessage);
                    else
                        _onLoginComplete?.Invoke(null, "Error en inicio de sesión con google");
                }
            }
            catch
            {
                _onLoginComplete?.Invoke(null, "Error en inicio de sesión con google");
            }
        }

        /// <summary>
        /// Nothing happens if no instance has been constructed yet.
        /// </summary>
        public static void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == GOOGLE_SIGNIN_REQUEST)
            {
                GoogleSignInResult result = Auth.GoogleSignInApi.GetSignInResultFromIntent(data);
                Instance?.OnAuthCompleted(result);
            }
        }

        public void CheckCurrentUser()
        {
           
        }
    }
}
