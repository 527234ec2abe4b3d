/*
 * Login and logout both answer through callbacks, not return values.
 */
using System;
using Dortevel.Model;

namespace Dortevel.Services
{
    public interface IGoogleManager
    {
        void LogIn(Action<GoogleUser, string> OnLoginComplete);
        void LogOut(Action<string> OnLogoutComplete);
    }
}
