/*
 * Contract for Firebase logging: it sets a user id and key-value log data, logs events, screens
 * and handled exceptions, forces a crash, signs out and reports sign-in state.
 */
using System;

namespace Dortevel.Interfaces
{
    public interface IFirebaseService
    {
        void SetUserId(string userId);
        void SetLogData(string name, string value);
        void ClearLogData();
        void LogEvent(string eventName);
        void ReportHandledException(Exception ex);
        void SetCurrentScreen(string screenName);
        void Crash();
        void Logout();
        bool IsFirebaseLogIn();
    }
}
