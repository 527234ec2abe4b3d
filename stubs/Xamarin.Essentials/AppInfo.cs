// Stands in for the device APIs of the Xamarin.Essentials package, whose netstandard build throws
// NotImplementedInReferenceAssemblyException. The installed app's identity; version
// from env DORTEVEL_APP_VERSION / DORTEVEL_APP_BUILD, else 1.0 / 1.
using System;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string Name => "Dortevel";
        public static string PackageName => "com.dortevel.app";
        public static string VersionString => Environment.GetEnvironmentVariable("DORTEVEL_APP_VERSION") ?? "1.0";
        public static string BuildString => Environment.GetEnvironmentVariable("DORTEVEL_APP_BUILD") ?? "1";
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => AppInfo.VersionString;
        public static string CurrentBuild => AppInfo.BuildString;
    }
}
