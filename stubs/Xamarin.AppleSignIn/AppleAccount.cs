// Stand-in for the NuGet package Xamarin.AppleSignIn (not served here): only the members the app uses.
namespace Xamarin.AppleSignIn
{
    /// <summary>The account that a Sign in with Apple flow returns.</summary>
    public class AppleAccount
    {
        public string UserId { get; set; }
        public string Email { get; set; }
        public string Idtoken { get; set; }
        public string AccessToken { get; set; }
    }
}
