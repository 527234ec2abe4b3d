// Plain stand-in for the phone: the installed app's version (002: ManagerAppVersion, read from the
// package manager). Version and build come from Xamarin.Essentials.AppInfo (env DORTEVEL_APP_VERSION,
// DORTEVEL_APP_BUILD).
using Dortevel.Interfaces;

namespace Dortevel.Host
{
    sealed class AppVersion : IManagerAppVersion
    {
        public string GetBuildNumber() => Xamarin.Essentials.AppInfo.BuildString;
        public string AppVersionName() => Xamarin.Essentials.AppInfo.VersionString;
        public void CloseApplication() => Phone.Log("app closed");
        public string HardwareMode() => string.Empty;
        public void CopyText(string Data) => Phone.Log("copied to clipboard: " + Data);
    }
}
