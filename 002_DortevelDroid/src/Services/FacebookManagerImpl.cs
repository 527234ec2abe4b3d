/*
 * Runs Facebook login through the Facebook SDK and reports the outcome as a FacebookUser through
 * one stored callback. Constructing an instance makes it the static Instance and registers it with
 * LoginManager, so the hosting activity must pass its results to the static OnActivityResult for
 * that instance's CallbackManager to see them. After a successful login, a Graph me request
 * fetches the profile, and its JSON arrives in OnCompleted, which builds the user. Cancel and
 * error report null with a message. Two LogEvent overloads send app events and swallow any
 * exception.
 */
using Android.OS;
using Android.App;
using Android.Content;
using Dortevel.Model;
using Dortevel.Services;
using Org.Json;
using System;
using System.Collections.Generic;
using Xamarin.Facebook;
using Xamarin.Facebook.AppEvents;
using Xamarin.Facebook.Login;
using App = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(Dortevel.Droid.Services.FacebookManagerImpl))]

namespace Dortevel.Droid.Services
{
    public class FacebookManagerImpl : Java.Lang.Object, IFacebookManager, IFacebookCallback, GraphRequest.IGraphJSONObjectCallback
    {
        /// <summary>
        /// Holds the most recently constructed instance; the static OnActivityResult uses it, so
        /// one must exist before an activity result arrives.
        /// </summary>
        public static FacebookManagerImpl Instance { get; private set; }
        /// <summary>
        /// Set by each Login call and read by every result path; a later Login replaces the earlier
        /// callback, and results that arrive while it is null are dropped.
        /// </summary>
        public Action<FacebookUser, string> _onLoginComplete;
        public ICallbackManager CallbackManager;

        public FacebookManagerImpl()
        {
            Instance = this;
            CallbackManager = CallbackManagerFactory.Create();
            LoginManager.Instance.RegisterCallback(CallbackManager, this);
        }

        public void Login(Action<FacebookUser, string> onLoginComplete)
        {
            _onLoginComplete = onLoginComplete;
            // Clears the current session first, so each Login goes through the login flow rather
            // than reusing the stored token.
            LoginManager.Instance.LogOut();
            // NativeWithFallback uses the installed Facebook app when present and otherwise falls
            // back to a web dialog.
            LoginManager.Instance.SetLoginBehavior(LoginBehavior.NativeWithFallback);
            LoginManager.Instance.LogInWithReadPermissions(MainActivity.Instance, new List<string> { "public_profile", "email" });
        }

        public void Logout()
        {
            LoginManager.Instance.LogOut();
        }

        public void OnCancel()
        {
            _onLoginComplete?.Invoke(null, "Inicio de sesión con facebook cancelada");
        }

        public void OnCompleted(JSONObject p0, GraphResponse p1)
        {
            // Every field starts empty, so a missing key or a null response object still yields a
            // FacebookUser with empty strings, not null.
            string id = string.Empty, firstname = string.Empty, email = string.Empty, lastname = string.Empty, picture = string.Empty;

            if (p0 != null)
            {
                if (p0.Has("id"))
                {
                    id = p0.GetString("id");
                }
                if (p0.Has("first_name"))
                {
                    firstname = p0.GetString("first_name");
                }
                if (p0.Has("email"))
                {
                    email = p0.GetString("email");
                }
                if (p0.Has("last_name"))
                {
                    lastname = p0.GetString("last_name");
                }
                // The picture URL sits at picture.data.url and is read only when both nested
                // objects and the url key exist.
                if (p0.Has("picture"))
                {
                    var pictureObj = p0.GetJSONObject("picture");
                    if (pictureObj.Has("data"))
                    {
                        var data = pictureObj.GetJSONObject("data");
                        if (data.Has("url"))
                        {
                            picture = data.GetString("url");
                        }
                    }
                }
            }
            // The token comes from the SDK's current access token, or is empty when there is none;
            // the error text is always empty on this path.
            _onLoginComplete?.Invoke(new FacebookUser(id, AccessToken.CurrentAccessToken?.Token ?? "", firstname, lastname, email, picture), string.Empty);
        }

        public void OnError(FacebookException error)
        {
            _onLoginComplete?.Invoke(null, error.Message);
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            if (result is LoginResult loginResult)
            {
                GraphRequest request = GraphRequest.NewMeRequest(loginResult.AccessToken, this);
                var parameters = new Android.OS.Bundle();
                // Asks for a 500 by 500 picture along with id, names and email; these are the keys
                // OnCompleted reads.
                parameters.PutString("fields", "id, first_name, email, last_name, picture.width(500).height(500)");
                request.Parameters = parameters;
                request.ExecuteAsync();
            }
        }

        public static void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // flag records that the result went to the Facebook callback manager; if forwarding
            // throws, the exception is only written to the console and flag stays false.
            var flag = false;
            try
            {
                if (FacebookSdk.IsFacebookRequestCode(requestCode))
                {
                    Instance.CallbackManager.OnActivityResult(requestCode, (int)resultCode, data);
                    flag = true;
                }
            }
            catch (Exception ex) { System.Console.WriteLine(ex); }
            if (flag)
                return;
            // For a non-Facebook request code, or when forwarding failed, an existing current
            // token triggers the same profile request, whose response reaches Instance's
            // OnCompleted and so its stored login callback.
            var accessToken = AccessToken.CurrentAccessToken;
            if (accessToken != null)
            {
                GraphRequest request = GraphRequest.NewMeRequest(accessToken, Instance);
                var parameters = new Android.OS.Bundle();
                parameters.PutString("fields", "id, first_name, email, last_name, picture.width(500).height(500)");
                request.Parameters = parameters;
                request.ExecuteAsync();
            }
        }

        public void LogEvent(string eventName)
        {
            try
            {
                AppEventsLogger logger = AppEventsLogger.NewLogger(App.Context);
                logger.LogEvent(eventName);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Only leveleasy is mapped, to the SDK's achieved-level event; any other value logs
        /// nothing.
        /// </summary>
        public void LogEvent(FacebookEventType eventType)
        {
            try
            {
                AppEventsLogger logger = AppEventsLogger.NewLogger(App.Context);
                if (eventType == FacebookEventType.leveleasy)
                {
                    logger.LogEvent(AppEventsConstants.EventNameAchievedLevel);
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
