/*
 * Exposes app and device details plus app-level actions through MainActivity.Instance: version
 * code and name from the package manager, the Android release string, finishing the activity task
 * and copying text to the clipboard.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Net;
using Dortevel.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Dortevel.Droid.Services.ManagerAppVersion))]

namespace Dortevel.Droid.Services
{
    public class ManagerAppVersion : IManagerAppVersion
    {
        /// <summary>
        /// Both version methods read package info for the app's own package with no flags; this one
        /// returns the integer VersionCode as text.
        /// </summary>
        public string GetBuildNumber()
        {
            var context = MainActivity.Instance;
            var packageManager = context.PackageManager;
            var packageInfo = packageManager.GetPackageInfo(context.PackageName, 0);
            return packageInfo.VersionCode.ToString();
        }

        public string OSVersion
        {
            get { return Android.OS.Build.VERSION.Release; }
        }

        public string AppVersionName()
        {
            var context = MainActivity.Instance;
            var packageManager = context.PackageManager;
            var packageInfo = packageManager.GetPackageInfo(context.PackageName, 0);
            return packageInfo.VersionName;
        }

        public void CloseApplication()
        {
            // FinishAffinity finishes this activity and the ones below it in the same task.
            MainActivity.Instance.FinishAffinity();
        }

        public string HardwareMode()
        {
            // No hardware mode is reported on Android; the result is always empty.
            return string.Empty;
        }

        public void CopyText(string Data)
        {
            ClipboardManager clipboardManager = (ClipboardManager)MainActivity.Instance.GetSystemService(Context.ClipboardService);
            // Replaces the clipboard contents with the given text through the ClipboardManager
            // Text property.
            clipboardManager.Text = Data;
        }
    }
}
