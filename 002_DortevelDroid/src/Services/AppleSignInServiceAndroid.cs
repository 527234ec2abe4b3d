/*
 * Apple sign-in service for Android: it reports itself unavailable, has no URL callback handling
 * and gives Unknown for every credential state. SignInAsync still runs a browser-based Apple
 * authorization, trades the returned identity token for a Firebase user and passes the account to
 * the caller's callback with an empty message. The failure paths in the shown code, exceptions
 * included, reach the final call that passes null.
 */
using System;
using System.Threading.Tasks;
using Dortevel.Model;
using Dortevel.Services;
using Firebase.Auth;
using Xamarin.AppleSignIn;
using AuthenticationServices = Xamarin.AppleSignIn;

[assembly: Xamarin.Forms.Dependency(typeof(Dortevel.Droid.Services.AppleSignInServiceAndroid))]

namespace Dortevel.Droid.Services
{
    public class AppleSignInServiceAndroid : IAppleSignInService
    {
        public bool IsAvailable
        {
            get
            {
                return false;
            }
        }

        public bool Callback(string url)
        {
            return false;
        }

        public async Task<AppleSignInCredentialState> GetCredentialStateAsync(string userId)
        {
            return AppleSignInCredentialState.Unknown;
        }

        public async Task SignInAsync(Action<Xamarin.AppleSignIn.AppleAccount, string> OnCompleted)
        {
            try
            {
                // A fresh state and nonce are generated on each call, so each sign-in attempt
                // builds its own client.
                var AppleClient = new Xamarin.AppleSignIn.AppleSignInClient
                (
                    clientId: "APPLE_SERVICE_ID",
                    teamId: "APPLE_TEAM_ID",
                    keyId: "APPLE_KEY_ID",
                    redirectUri: new Uri("https://auth.example/__/auth/handler"),
                    privateKey: "APPLE_SIGN_IN_PRIVATE_KEY",
                    state: Xamarin.AppleSignIn.Util.GenerateState(),
                    nonce: Xamarin.AppleSignIn.Util.GenerateNonce()
                );

                var authUrl = AppleClient.GenerateAuthorizationUrl();
                var callbackUrl = new Uri("dortevelapp://");

                var webAuthenticatorResult = await Xamarin.Essentials.WebAuthenticator.AuthenticateAsync(authUrl, callbackUrl);

                if (webAuthenticatorResult != null)
                {
                    // The Apple identity token becomes a Firebase credential under the apple.com
                    // provider, with no access token.
                    var credentials = OAuthProvider.GetCredential("apple.com", webAuthenticatorResult.IdToken, null);
                    if (credentials != null)
                    {
                        var firebaseResult = await FirebaseAuth.Instance.SignInWithCredentialAsync(credentials);
                        if (firebaseResult != null && firebaseResult.User != null)
                        {
                            var account = Xamarin.AppleSignIn.AppleAccount.FromWebAuhtenticatorResult(webAuthenticatorResult);
                            // When the account built from the browser result has no email, the
                            // Firebase user's email is used instead.
                            if (string.IsNullOrWhiteSpace(account.Email))
                            {
                                account.Email = firebaseResult.User.Email;
                            }
                            OnCompleted?.Invoke(account, "");
                            return;
                        }
                    }
                }

            }
            catch (Exception ex)
            {

            }
            // Reached when any step returns null or throws, since the catch is empty, so the
            // caller receives a null account and an empty message.
            OnCompleted?.Invoke(null, "");
        }
    }
}
