/*
 * Launches dial, email and browser actions through Android intents from the application context,
 * and downloads an image into local app data. Dialing and links return false when there is no
 * context. Dialing also checks first that something can handle the dial intent, while email and
 * links start their intent directly and absorb failures.
 */
using Android.Content;
using Android.Telephony;
using Dortevel.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(Dortevel.Droid.Services.UserTools))]

namespace Dortevel.Droid.Services
{
    public class UserTools : Dortevel.Services.IUserTools
    {
        public bool CallPhoneNumber(string number)
        {
            var context = App.Context;
            if (context == null)
            {
                return false;
            }
            var callIntent = new Intent(Intent.ActionDial);
            callIntent.SetData(Android.Net.Uri.Parse("tel:" + number));
            // SetFlags overwrites earlier flags, so the intent ends up with NewTask only, which an
            // activity started from the application context requires.
            callIntent.SetFlags(ActivityFlags.ClearTop);
            callIntent.SetFlags(ActivityFlags.NewTask);
            if (IsIntentAvailable(context, callIntent))
            {
                context.StartActivity(callIntent);
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when any service or activity resolves the intent; otherwise it falls back to
        /// whether the device has a phone radio, e.g. a device reporting PhoneType.None with no
        /// resolver gets false.
        /// </summary>
        private static bool IsIntentAvailable(Context context, Intent intent)
        {
            var packageManager = context.PackageManager;

            var services = packageManager.QueryIntentServices(intent, 0);
            var activities = packageManager.QueryIntentActivities(intent, 0);
            var list = services.Union(activities).ToList();

            if (list.Any())
            {
                return true;
            }

            var manager = TelephonyManager.FromContext(context);
            return manager.PhoneType != PhoneType.None;
        }

        /// <summary>
        /// Returns quietly with no context or no recipient list; cc is optional and added only when
        /// given.
        /// </summary>
        void IUserTools.SendEmail(List<string> to, List<string> cc, string subject, string body, object controlToPresent)
        {
            var context = App.Context;
            if (context == null)
            {
                return;
            }

            if (to == null)
            {
                return;
            }

            var email = new Intent(Android.Content.Intent.ActionSend);
            email.AddFlags(ActivityFlags.ClearTop);
            email.AddFlags(ActivityFlags.NewTask);
            email.PutExtra(Android.Content.Intent.ExtraEmail, to.ToArray());
            if (cc != null)
            {
                email.PutExtra(Android.Content.Intent.ExtraCc, cc.ToArray());
            }
            email.PutExtra(Android.Content.Intent.ExtraSubject, subject);
            email.PutExtra(Android.Content.Intent.ExtraText, body);
            email.PutExtra(Android.Content.Intent.ExtraHtmlText, false);
            // The message/rfc822 type lets email clients claim the intent; if none can,
            // StartActivity throws ActivityNotFoundException, which is ignored.
            email.SetType("message/rfc822");
            try
            {
                Android.App.Application.Context.StartActivity(email);
            }
            catch (ActivityNotFoundException)
            {
            }
        }

        public bool OpenLink(string link)
        {
            var context = App.Context;
            if (context == null)
            {
                return false;
            }

            try
            {
                // If no app can open the URI, or anything else here throws, the method returns
                // false.
                Android.Net.Uri uri = Android.Net.Uri.Parse(link);
                Intent intent = new Intent(Intent.ActionView, uri);
                intent.SetFlags(ActivityFlags.ClearTop);
                intent.SetFlags(ActivityFlags.NewTask);
                context.StartActivity(intent);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<string> DownloadImage(string url)
        {
            var docsPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Every download uses the same file name, so each one overwrites the last; the full
            // path is returned once the download task completes.
            var filename = "downloaded.png";
            var localPath = Path.Combine(docsPath, filename);
            var client = new System.Net.WebClient();
            client.DownloadFileCompleted += (sender, e) =>
            {
            };
            Uri uri = new Uri(url);
            await client.DownloadFileTaskAsync(uri, localPath);
            return localPath;
        }
    }
}
