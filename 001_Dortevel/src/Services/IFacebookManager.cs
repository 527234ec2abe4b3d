/*
 * Login reports through a callback; events are logged by name or FacebookEventType.
 */
using System;
using Dortevel.Model;

namespace Dortevel.Services
{
    public interface IFacebookManager
    {
        void Login(Action<FacebookUser, string> onLoginComplete);
        void Logout();
        void LogEvent(string eventName);
        void LogEvent(FacebookEventType eventType);
    }
}
