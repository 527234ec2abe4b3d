/*
 * Static facade that forwards analytics, crash and session calls to the IFirebaseService
 * implementation registered with DependencyService. Every method looks the service up again on
 * each call and uses a null-conditional call, so when no implementation is registered the call
 * does nothing and raises no error. The nested enums supply fixed event, action and action-type
 * names for callers to log.
 */
using System;
using Dortevel.Enums;
using Dortevel.Interfaces;
using Newtonsoft.Json;
using Xamarin.Forms;
namespace Dortevel.Services
{
    public static class FirebaseService
    {
        public static void SetUserId(string userId)
        {
            DependencyService.Get<IFirebaseService>()?.SetUserId(userId);
        }

        public static void SetLogData(string name, string value)
        {
            DependencyService.Get<IFirebaseService>()?.SetLogData(name, value);
        }

		public static void ClearLogData()
		{
			DependencyService.Get<IFirebaseService>()?.ClearLogData();
		}

		public static void LogEvent(string eventName)
        {
            DependencyService.Get<IFirebaseService>()?.LogEvent(eventName);
        }

        /// <summary>
        /// The logged name is the enum member's own text, so EventName.screen_enter is sent as
        /// "screen_enter"; renaming a member changes the event name.
        /// </summary>
        public static void LogEvent(EventName eventName)
        {
            DependencyService.Get<IFirebaseService>()?.LogEvent(eventName.ToString());
        }

        /// <summary>
        /// Passes the exception through without logging or rethrowing it here, so the caller keeps
        /// control of its own flow.
        /// </summary>
        public static void ReportHandledException(Exception ex)
        {
            DependencyService.Get<IFirebaseService>()?.ReportHandledException(ex);
        }

        public static void SetCurrentScreen(string screenName) 
        {
            DependencyService.Get<IFirebaseService>()?.SetCurrentScreen(screenName);
        }

        public static void Crash() 
        {
            DependencyService.Get<IFirebaseService>()?.Crash();
        }

		public static void Logout()
		{
			DependencyService.Get<IFirebaseService>()?.Logout();
		}

		/// <summary>
		/// Calls IsFirebaseLogIn on the resolved service and returns nothing, so no result reaches
		/// the caller.
		/// </summary>
		public static void IsLogin() 
		{
            DependencyService.Get<IFirebaseService>()?.IsFirebaseLogIn();
        }
        /// <summary>
        /// Members use lower-case underscore spelling because LogEvent(EventName) sends them
        /// verbatim via ToString.
        /// </summary>
        public enum EventName
        {
            screen_enter,
            screen_exit,
            user_action
        }

        /// <summary>
        /// Action names shared by callers that log user actions.
        /// </summary>
        public enum ActionName
        {
            ShareProduct,
            ShareOffert,
            ChangePassword,
            OpenLink,
            OpenContent,
            Login,
            LoginFb,
            Register,
            ResetPassword,
            LoginSuccessful
        }

        /// <summary>
        /// Kinds of action a caller can report together with an ActionName.
        /// </summary>
        public enum ActionType
        {
            button,
            delete,
        }

    }
}
