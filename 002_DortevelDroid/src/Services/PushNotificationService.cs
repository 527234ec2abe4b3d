/*
 * Android side of push notifications, built on the Firebase push plugin. The static TokenRefresh
 * handler subscribes the device to fixed topics, stores the new token in app settings and then,
 * off the caller's thread, sends it to the session manager for the signed-in user.
 * DeleteNotificationFromNotificationCenter removes a shown notification by a fixed tag and a
 * numeric id. The remaining callbacks are empty.
 */
using Dortevel.Helpers;
using Dortevel.Interfaces;
using Dortevel.Services;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(Dortevel.Droid.Services.PushNotificationService))]

namespace Dortevel.Droid.Services
{
    public class PushNotificationService : PushNotificationsBase, IPushNotificationService
    {
        public static void TokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
            // These four topic subscriptions repeat on every token refresh, before the new token
            // is saved.
            CrossFirebasePushNotification.Current.Subscribe("dortevel_general");
            CrossFirebasePushNotification.Current.Subscribe("dortevel_android");
            CrossFirebasePushNotification.Current.Subscribe("dortevel_prueba");
            CrossFirebasePushNotification.Current.Subscribe("dortevel_prueba_developers_3");
            var deviceToken = e.Token;
            AppMobileSettings.DeviceToken = deviceToken;
            Task.Run(async () =>
            {
                // First leaves the per-user topic named after the stored user id, then sends the
                // token only when a user id is set; the response is not read.
                CrossFirebasePushNotification.Current.Unsubscribe($"dortevel_{AppMobileSettings.UserId}");
                if (!string.IsNullOrWhiteSpace(AppMobileSettings.UserId))
                {
                    var response = await LanbeLia.Services.SessionManager.Instance.SetDeciveToken(AppMobileSettings.UserId, AppMobileSettings.DeviceToken);
                }
            });
        }

        public void DeleteNotificationFromNotificationCenter(string notificationID)
        {
            var tag = "weldevan";
            var id = 0;
            // Only numeric ids are cancelled; e.g. "42" cancels notification 42 under tag
            // weldevan, while a non-numeric id does nothing.
            if (int.TryParse(notificationID, out id))
            {
                var context = Android.App.Application.Context;
                var manager = (Android.App.NotificationManager)context.GetSystemService(Android.Content.Context.NotificationService);
                manager.Cancel(tag, id);
            }
        }

        public void OnError(string error)
        {
        }

        public void OnNotificationAction(object source, FirebasePushNotificationResponseEventArgs e)
        {
        }

        public void OnNotificationDeleted(object source, FirebasePushNotificationDataEventArgs e)
        {

        }

        public void OnNotificationOpened(object source, FirebasePushNotificationResponseEventArgs e)
        {
        }

        public void OnNotificationReceived(object source, FirebasePushNotificationDataEventArgs e)
        {

        }

        public void OnOpened(NotificationResponse response)
        {
        }

        public void OnReceived(IDictionary<string, object> parameters)
        {
        }

        public void OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
        }
    }
}
