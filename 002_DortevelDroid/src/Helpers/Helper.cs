using Android.App;

namespace Dortevel.Droid.Helpers
{
    public static class Helper
    {
        /// <summary>
        /// True while the app's own process runs the foreground UI, the screen the user is on.
        /// </summary>
        public static bool IsForeground()
        {
            var processInfo = new ActivityManager.RunningAppProcessInfo();
            ActivityManager.GetMyMemoryState(processInfo);
            return processInfo.Importance == Importance.Foreground;
        }
    }
}
