/*
 * Gets the platform's IAuthFirebaseManager from the Xamarin.Forms DependencyService on the first
 * read of Instance and caches it for later reads.
 */
using Xamarin.Forms;

namespace LanbeLia.Services
{
    public static class AuthFirebaseManager
    {
        private static IAuthFirebaseManager _instance;
        public static IAuthFirebaseManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = DependencyService.Get<IAuthFirebaseManager>();
                }
                return _instance;
            }
        }
    }
}
