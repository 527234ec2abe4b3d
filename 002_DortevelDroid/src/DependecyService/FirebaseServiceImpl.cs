/*
 * Implements IFirebaseService on Android. Analytics calls go through the FirebaseAnalytics
 * instance held by MainActivity.Instance, and sign-in calls go to FirebaseAuth. Event parameters
 * build up in one instance bundle through SetLogData until LogEvent sends them and clears it, so
 * the call order is SetLogData first, then LogEvent.
 */
using System;
using Android.OS;
using Firebase.Analytics;
using Firebase.Auth;
using Dortevel.Droid;
using Dortevel.Droid.DependecyService;
using Dortevel.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(FirebaseServiceImpl))]
namespace Dortevel.Droid.DependecyService
{
    public class FirebaseServiceImpl :  IFirebaseService
    {

        public static FirebaseAnalytics firebaseAnalytics;

        /// <summary>
        /// All callers of this instance share these parameters, and a repeated name overwrites the
        /// earlier value.
        /// </summary>
        Bundle bundle = new Bundle();    

        public void SetUserId(string userId)
        {
            MainActivity.Instance.firebaseAnalytics.SetUserId(userId);

        }

        public void SetLogData(string name, string value)
        {
            bundle?.PutString(name, value);
        }

        public void ClearLogData()
        {
            bundle?.Clear();
        }
        public void LogEvent(string eventName)
        {
            try
            {
                MainActivity.Instance?.firebaseAnalytics?.LogEvent(eventName, bundle);
                // Clearing after each send keeps one event's parameters out of the next event.
                bundle?.Clear();
            }
            catch (Exception e)
            {
            }
        }

        public void ReportHandledException(Exception ex)
        {
            Console.WriteLine(ex.ToString());
        }

        public void SetCurrentScreen(string screenName)
        {
            MainActivity.Instance?.firebaseAnalytics?.SetCurrentScreen(MainActivity.Instance, screenName, null);
        }

        public void Crash()
        {
        }

        public void Logout()
        {
            FirebaseAuth.Instance.SignOut();
        }

        public bool IsFirebaseLogIn()
        {
            return FirebaseAuth.Instance.CurrentUser != null;
        }

    }

}
