/*
 * A started service that runs a timer every three minutes. On each tick, if this app's own process
 * is in the foreground, it awaits App.CheckNPS once. OnStartCommand creates the timer and
 * OnDestroy stops and disposes it. Binding returns null.
 */
using Android.App;
using Android.Content;
using Android.OS;
using System;
using System.Collections.Generic;
using System.Timers;

namespace Dortevel.Droid.Services
{
    [Service]
    public class NpsService : Android.App.Service
    {
        private Timer timer;

        public override Android.OS.IBinder OnBind(Android.Content.Intent intent)
        {
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            StartTimer();
            // Sticky asks Android to recreate the service after its process is killed.
            return StartCommandResult.Sticky;
        }

        private void StartTimer()
        {
            timer = new System.Timers.Timer();
            timer.Interval = TimeSpan.FromMinutes(3).TotalMilliseconds;
            timer.AutoReset = true;
            timer.Elapsed += TimerElapsed;
            timer.Start();
        }

        /// <summary>
        /// System.Timers raises Elapsed on a pool thread. DoWorkAsync is not awaited, so a tick
        /// does not wait for the previous check.
        /// </summary>
        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            DoWorkAsync();
        }

        private async void DoWorkAsync()
        {
            var actM = (ActivityManager)GetSystemService(ActivityService);
            IList<ActivityManager.RunningAppProcessInfo> procInfos = actM.RunningAppProcesses;
            var myPackageName = PackageName;

            foreach (var procInfo in procInfos)
            {
                // Only a foreground process named after this package counts. The break stops after
                // the first match, so CheckNPS runs at most once per tick.
                if (procInfo.Importance == Importance.Foreground && procInfo.ProcessName == myPackageName)
                {
                    await App.CheckNPS();
                    break;
                }
            }
        }

        public override void OnDestroy()
        {
            timer.Stop();
            timer.Dispose();
            base.OnDestroy();
        }
    }
}
