// Plain stand-in for the phone: Firebase Analytics/Crashlytics logging (002: FirebaseServiceImpl).
// Nothing is sent anywhere; the signed-in analytics user is kept.
using System;
using Dortevel.Interfaces;

namespace Dortevel.Host
{
    sealed class FirebaseLog : IFirebaseService
    {
        static string userId;

        public void SetUserId(string id) => userId = id;
        public void SetLogData(string name, string value) { }
        public void ClearLogData() { }
        public void LogEvent(string eventName) { }
        public void ReportHandledException(Exception ex) { }
        public void SetCurrentScreen(string screenName) { }
        public void Crash() => Phone.Log("crash requested");
        public void Logout() => userId = null;
        public bool IsFirebaseLogIn() => userId != null;
    }
}
