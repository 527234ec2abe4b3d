// Plain stand-in for the phone: the notification centre (002: PushNotificationService and
// CustomPushNotificationHandler). "push CATEGORY TITLE | MESSAGE [| EXTRA [| ICONNUMBER]]" delivers a notification
// the way CustomPushNotificationHandler does: it stores the push in AppSettings, keeps it in the
// centre, and while the app is in the foreground hands a known category to App.ShowMessage.
using System;
using System.Collections.Generic;
using Dortevel.Enums;
using Dortevel.Helpers;
using Dortevel.Interfaces;

namespace Dortevel.Host
{
    public sealed class NotificationCentre : IPushNotificationService
    {
        /// <summary>Notifications shown in the phone's notification centre, by id.</summary>
        public static readonly Dictionary<string, string> Delivered = new Dictionary<string, string>();

        public void DeleteNotificationFromNotificationCenter(string notificationID)
        {
            int.TryParse(notificationID, out int id);
            Delivered.Remove(id.ToString());
        }

        public static void Push(Phone phone, string rest)
        {
            var words = rest.Split(new[] { ' ' }, 2);
            var parts = (words.Length > 1 ? words[1] : "").Split('|');
            string category = words[0];
            string title = parts[0].Trim();
            string message = parts.Length > 1 ? parts[1].Trim() : "";
            string extra = parts.Length > 2 ? parts[2].Trim() : "";
            string iconNumber = parts.Length > 3 ? parts[3].Trim() : "";
            // As 002 does: a lone title becomes the message, and the app's label the title.
            if (message.Length == 0) (title, message) = (Xamarin.Essentials.AppInfo.Name, title);

            int lastId = AppSettings.GetIntegerProperty("LastNotificationID");
            int id = lastId == int.MaxValue ? int.MinValue : lastId + 1;
            AppSettings.SetIntegerProperty("LastNotificationID", id);

            AppSettings.SetProperty("noControl", "01310135");
            AppSettings.SetBoleanProperty("PushRecive", true);
            AppSettings.SetProperty("PushCategory", category);
            AppSettings.SetProperty("PushId", id.ToString());
            AppSettings.SetProperty("PushTitle", title);
            AppSettings.SetProperty("PushMessage", message);
            AppSettings.SetProperty("PushIconNumber", iconNumber);
            AppSettings.SetProperty("PushExtra", extra);
            Delivered[id.ToString()] = title + " | " + message;
            Phone.Log($"notification {id}: {title} | {message}");

            if (!phone.Asleep && int.TryParse(category, out int number) && Enum.IsDefined(typeof(PushNotificationCategory), number))
                App.ShowMessage((PushNotificationCategory)number, id.ToString(), title, message, iconNumber, extra, true);
        }
    }
}
