// Plain stand-in for the phone: registers the Android services of 002_DortevelDroid (the classes
// that 002 registers with [assembly: Dependency]) with their phone stand-ins, and the app-specific
// screen commands (push, scan).
using Dortevel.Interfaces;
using Dortevel.Services;
using LanbeLia.Services;
using Xamarin.Forms;

namespace Dortevel.Host
{
    static class Devices
    {
        public static void Register(Phone phone)
        {
            DependencyService.Register<IManagerAppVersion, AppVersion>();
            DependencyService.Register<IPushNotificationService, NotificationCentre>();
            DependencyService.Register<IShare, ShareSheet>();
            DependencyService.Register<IUserTools, UserTools>();
            DependencyService.Register<IToolbarItemBadgeService, BadgeService>();
            DependencyService.Register<IBaseUrl, AssetUrls>();
            DependencyService.Register<IHttpClientHandler, NetworkStack>();
            DependencyService.Register<IFirebaseService, FirebaseLog>();
            DependencyService.Register<IFacebookManager, FacebookSignIn>();
            DependencyService.Register<IGoogleManager, GoogleSignIn>();
            DependencyService.Register<IAppleSignInService, AppleSignIn>();
            DependencyService.Register<IAuthFirebaseManager, FirebaseAuth>();
            NotificationCentre.Delivered.Clear();
            phone.Extra["push"] = rest => NotificationCentre.Push(phone, rest);
            phone.Extra["scan"] = rest => Scanner.Scan(phone, rest);
            phone.Extra["link"] = Links.Open;
        }
    }
}
