using System.Threading.Tasks;
using Dortevel.Services;
using Xamarin.Forms;

namespace Dortevel.Helpers
{
    /// <summary>
    /// Asks for a review in the store: opens the app's store page through the platform.
    /// </summary>
    public static class InAppReview
    {
        public static Task RequestReviewAsync()
        {
            var link = Device.RuntimePlatform == Device.Android ?
                "https://play.google.com/store/apps/details?id=com.example.loyaltyapp" : "https://apps.apple.com/us/app/example-loyalty-app/id0000000000";
            DependencyService.Get<IUserTools>()?.OpenLink(link);
            return Task.CompletedTask;
        }
    }
}
