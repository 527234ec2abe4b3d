/*
 * Apple sign-in: an availability flag, URL callback handling, credential state by user id, and
 * sign-in reporting through a callback.
 */
using System;
using System.Threading.Tasks;
using Dortevel.Model;
using Xamarin.AppleSignIn;

namespace Dortevel.Services
{
    public interface IAppleSignInService
    {
        bool IsAvailable { get; }
        bool Callback(string url);
        Task<AppleSignInCredentialState> GetCredentialStateAsync(string userId);
        Task SignInAsync(Action<AppleAccount, string> OnCompleted);
    }
}
