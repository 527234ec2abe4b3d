/*
 * Builds and posts an Android notification for each incoming push payload dictionary unless the
 * payload marks itself silent. ShowNotification takes the body and title from a chain of fallback
 * keys and picks an id from the payload or from a persisted counter. It puts sound, icon and
 * colour on the shared FirebasePushNotificationManager statics, then links a tap intent to
 * MainActivity that carries every payload entry as a string extra. It also stores the message
 * fields in AppSettings under Push* keys. When the app is in the foreground and the category is a
 * defined PushNotificationCategory, it hands the message to App.ShowMessage. DeleteNotification
 * cancels by the same fixed tag, so the two must agree on it.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Java.Util;
using Plugin.FirebasePushNotification;
using Plugin.FirebasePushNotification.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.Core.App;
using Dortevel;
using Android.Content.Res;
using Dortevel.Services;
using Android.Net;
using Dortevel.Helpers;
using Dortevel.Droid.Helpers;
using Dortevel.Enums;
using Helper = Dortevel.Droid.Helpers.Helper;

namespace Dortevel.Droid
{
    /// <summary>
    /// Receives callbacks from the Firebase push plugin; only OnReceived does any work, while
    /// OnError and OnOpened ignore their input.
    /// </summary>
    public class CustomPushNotificationHandler : PushNotificationsBase, IPushNotificationHandler
    {

        public CustomPushNotificationHandler()
        {
        }

        public void OnError(string error)
        {
        }

        public void OnOpened(NotificationResponse response)
        {
        }

        public void OnReceived(IDictionary<string, object> parameters)
        {
            // Every received payload goes straight to ShowNotification, which catches its own
            // exceptions, so a bad payload never propagates back to the plugin.
            ShowNotification(parameters);

        }


        private void ShowNotification(IDictionary<string, object> parameters)
        {
            try
            {
                if (parameters.TryGetValue("silent", out object value))
                {
                    // Only the exact text "true" or "1" suppresses the notification; "True" or
                    // "yes" do not. A silent payload also skips every AppSettings write below.
                    if (value.ToString() == "true" || value.ToString() == "1")
                    {
                        return;
                    }
                }

                Context context = Application.Context;

                // Get title and content
                string textForNotification = string.Empty;

                // The body comes from the first key present, in this order: the manager's
                // configured content-text key, then alert, body, message, subtitle and text. If
                // none exists the body stays empty.
                if (!string.IsNullOrEmpty(FirebasePushNotificationManager.NotificationContentTextKey) && parameters.TryGetValue(FirebasePushNotificationManager.NotificationContentTextKey, out value))
                {
                    textForNotification = value.ToString();
                }
                else if (parameters.TryGetValue("alert", out value))
                {
                    textForNotification = $"{value}";
                }
                else if (parameters.TryGetValue("body", out value))
                {
                    textForNotification = $"{value}";
                }
                else if (parameters.TryGetValue("message", out value))
                {
                    textForNotification = $"{value}";
                }
                else if (parameters.TryGetValue("subtitle", out value))
                {
                    textForNotification = $"{value}";
                }
                else if (parameters.TryGetValue("text", out value))
                {
                    textForNotification = $"{value}";
                }

                // The title defaults to the app label, and a configured title key overrides it.
                string titleForNotification = context.ApplicationInfo.LoadLabel(context.PackageManager);
                if (!string.IsNullOrEmpty(FirebasePushNotificationManager.NotificationContentTitleKey) && parameters.TryGetValue(FirebasePushNotificationManager.NotificationContentTitleKey, out value))
                {
                    titleForNotification = value.ToString();
                }
                else if (parameters.TryGetValue("title", out value))
                {
                    // When only "title" is present and no body was found, the title value becomes
                    // the body and the app label stays as the title; for example {title: "Hi"}
                    // gives title = app label and text = "Hi".
                    if (!string.IsNullOrEmpty(textForNotification))
                    {
                        titleForNotification = $"{value}";
                    }
                    else
                    {
                        textForNotification = $"{value}";
                    }
                }

                int id = 0;
                if (parameters.TryGetValue("ID", out object extraIDValue))
                {
                    try
                    {
                        // An "ID" value that Convert.ToInt32 cannot convert leaves id at 0 instead
                        // of falling back to the counter, so such notifications share id 0 and
                        // replace each other under the same tag.
                        id = Convert.ToInt32(extraIDValue);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // Without an "ID" entry, the id comes from the persisted counter in
                    // GetNotifyID.
                    id = this.GetNotifyID();
                }

                string extraString = string.Empty;

                if (parameters.TryGetValue("extra", out object extraValue))
                {
                    extraString = $"{extraValue}";
                }

                string iconNumberString = string.Empty;
                if (parameters.TryGetValue("iconnumber", out object iconNumber))
                {
                    iconNumberString = $"{iconNumber}";
                }

                // Notify uses this fixed tag here and DeleteNotification uses it for Cancel, so
                // both must change together.
                string tag = "weldevan";

                // Set sound for notification    
                try
                {
                    if (parameters.TryGetValue("sound", out value))
                    {
                        var sound = value.ToString();
                        // The sound name is looked up as a raw resource, and GetIdentifier returns
                        // 0 when no such resource exists.
                        var soundID = context.Resources.GetIdentifier(sound, "raw", context.PackageName);

                        // Retries without the file extension; for example "chime.mp3" is looked up
                        // first as "chime.mp3" and then as "chime".
                        if (soundID == 0 && sound.IndexOf(".") != -1)
                        {
                            sound = sound.Substring(0, sound.LastIndexOf('.'));
                            soundID = context.Resources.GetIdentifier(sound, "raw", context.PackageName);
                        }

                        // The resolved id goes into an android.resource URI stored on the shared
                        // manager, which the pre-O branch later passes to SetSound.
                        FirebasePushNotificationManager.SoundUri = new Android.Net.Uri.Builder().Scheme("android.resource").Path($"{context.PackageName}/{soundID}").Build();
                    }

                }
                catch (Android.Content.Res.Resources.NotFoundException)
                {
                }
                catch (System.Exception)
                {
                }

                // Falls back to the system default notification sound when the manager holds no
                // sound URI.
                if (FirebasePushNotificationManager.SoundUri == null)
                {
                    FirebasePushNotificationManager.SoundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
                }

                try
                {
                    // On Lollipop and later the dedicated notification drawable is the small icon;
                    // on older versions the app's launcher icon is used.
                    FirebasePushNotificationManager.IconResource = global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Lollipop ? Resource.Drawable.logo_notification : context.ApplicationInfo.Icon;
                }
                catch (Exception ex)
                {
                }

                if (parameters.TryGetValue("color", out object pushColorValue) && pushColorValue != null)
                {
                    try
                    {
                        // ParseColor accepts forms like "#RRGGBB". An unparsable value is ignored
                        // and the manager keeps its existing colour.
                        FirebasePushNotificationManager.Color = Color.ParseColor(pushColorValue.ToString());
                    }
                    catch (System.Exception)
                    {
                    }
                }



                // Launch main activity with action
                Intent intent = new Intent(Application.Context, typeof(MainActivity));

                // With ClearTop, an already running MainActivity in the task receives the intent
                // and the activities above it are finished, instead of a new instance being
                // stacked.
                intent.AddFlags(ActivityFlags.ClearTop);

                Bundle bundle = new Bundle();
                foreach (var param in parameters)
                {
                    // Every payload entry is copied as a string extra. A null value would throw
                    // here, and the outer catch would then drop the notification.
                    bundle.PutString(param.Key, param.Value.ToString());
                }


                if (bundle != null)
                {
                    // The id and tag go in beside the payload, so the launched activity gets the
                    // same pair that Notify uses.
                    bundle.PutInt("action_notification_id", id);
                    bundle.PutString("action_notification_tag", tag);
                    intent.PutExtras(bundle);
                }

                // A random request code keeps this PendingIntent from matching an earlier one, so
                // each notification carries its own extras; OneShot lets it fire only once.
                int requestCode = (new Java.Util.Random()).NextInt();
                var pendingIntent = PendingIntent.GetActivity(context, requestCode, intent, PendingIntentFlags.OneShot);

                // Setup channel id for new versions of Android
                var notificationChannelId = FirebasePushNotificationManager.DefaultNotificationChannelId;
                // The payload's android_channel_id overrides the manager's default channel. On
                // Android O and later, that channel must already exist for the notification to
                // show.
                if (parameters.TryGetValue("android_channel_id", out object channelObj) && channelObj != null)
                {
                    notificationChannelId = $"{channelObj}";
                }

                var notificationBuilder = new NotificationCompat.Builder(context, notificationChannelId)
                    .SetSmallIcon(FirebasePushNotificationManager.IconResource)
                    .SetContentTitle(titleForNotification)
                    .SetContentText(textForNotification)
                    .SetAutoCancel(true)
                    .SetContentIntent(pendingIntent)
                    .SetAutoCancel(true);

                if (FirebasePushNotificationManager.Color != null) {
                    notificationBuilder.SetColor(FirebasePushNotificationManager.Color.Value);
                }

                if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
                {
                    //When is large text, use big text style
                    var textStyle = new NotificationCompat.BigTextStyle();
                    // BigTextStyle lets a long body expand beyond the single collapsed line.
                    textStyle.BigText(textForNotification);
                    notificationBuilder.SetStyle(textStyle);
                }

                var deleteIntent = new Intent(context, typeof(PushNotificationDeletedReceiver));
                // Dismissing the notification broadcasts to PushNotificationDeletedReceiver,
                // reusing the random request code with CancelCurrent.
                var pendingDeleteIntent = PendingIntent.GetBroadcast(context, requestCode, deleteIntent, PendingIntentFlags.CancelCurrent);
                notificationBuilder.SetDeleteIntent(pendingDeleteIntent);

                // Priority, vibration and sound are set per notification only below Android O,
                // because from O onward they come from the notification channel.
                if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                {
                    //Handle priority for older Android versions
                    if (parameters.TryGetValue("priority", out object priorityObj) && priorityObj != null)
                    {
                        var priority = $"{priorityObj}";
                        if (!string.IsNullOrEmpty(priority))
                        {
                            // Matching ignores case. "max", "high", "default" and any unrecognised
                            // value all vibrate with a 1000 ms on/off pattern, while "low" and
                            // "min" get no vibration.
                            switch (priority.ToLower())
                            {
                                case "max":
                                    notificationBuilder.SetPriority(NotificationCompat.PriorityMax);
                                    notificationBuilder.SetVibrate(new long[] { 1000, 1000, 1000, 1000, 1000 });
                                    break;
                                case "high":
                                    notificationBuilder.SetPriority(NotificationCompat.PriorityHigh);
                                    notificationBuilder.SetVibrate(new long[] { 1000, 1000, 1000, 1000, 1000 });
                                    break;
                                case "default":
                                    notificationBuilder.SetPriority(NotificationCompat.PriorityDefault);
                                    notificationBuilder.SetVibrate(new long[] { 1000, 1000, 1000, 1000, 1000 });
                                    break;
                                case "low":
                                    notificationBuilder.SetPriority(NotificationCompat.PriorityLow);
                                    break;
                                case "min":
                                    notificationBuilder.SetPriority(NotificationCompat.PriorityMin);
                                    break;
                                default:
                                    notificationBuilder.SetPriority(NotificationCompat.PriorityDefault);
                                    notificationBuilder.SetVibrate(new long[] { 1000, 1000, 1000, 1000, 1000 });
                                    break;
                            }
                        }
                        else
                        {
                            notificationBuilder.SetVibrate(new long[] { 1000, 1000, 1000, 1000, 1000 });
                        }
                    }
                    else
                    {
                        notificationBuilder.SetVibrate(new long[] { 1000, 1000, 1000, 1000, 1000 });
                    }

                    try
                    {
                        notificationBuilder.SetSound(FirebasePushNotificationManager.SoundUri);
                    }
                    catch (Exception ex)
                    {
                    }
                }


                // Runs after title and text are set, so strings resolved from title_loc_key and
                // body_loc_key override them; unresolved keys leave them unchanged.
                ResolveLocalizedParameters(notificationBuilder, parameters);

                // The category comes from "category", but "click_action" wins when both are
                // present; this value later decides the in-app handling.
                string category = string.Empty;
                if (parameters.TryGetValue("category", out object categoryObj))
                {
                    category = categoryObj.ToString();
                }

                if (parameters.TryGetValue("click_action", out object clickAction))
                {
                    category = clickAction.ToString();
                }
                AppSettings.SetProperty("noControl", "01310135");

                Intent resultIntent = null;
                PendingIntent actionPendingIntent = null;
                resultIntent = new Intent(context, typeof(MainActivity));
                int actionRequestCode = Guid.NewGuid().GetHashCode();
                // Blanks the payload fields in the same bundle object. resultIntent and the
                // notification's own extras both receive this blanked bundle.
                bundle.PutString("ID", string.Empty);
                bundle.PutString("title", string.Empty);
                bundle.PutString("message", string.Empty);
                bundle.PutString("category", string.Empty);
                bundle.PutString("extra", string.Empty);
                bundle.PutString("iconnumber", string.Empty);
                resultIntent.PutExtras(bundle);


                actionPendingIntent = PendingIntent.GetBroadcast(context, actionRequestCode,
                        resultIntent, PendingIntentFlags.UpdateCurrent);


                notificationBuilder.AddExtras(bundle);

                // Each push overwrites the previous Push* values, so only the most recent
                // message's fields remain stored.
                AppSettings.SetBoleanProperty("PushRecive", true);
                AppSettings.SetProperty("PushCategory", category);
                AppSettings.SetProperty("PushId", id.ToString());
                AppSettings.SetProperty("PushTitle", titleForNotification.ToString());
                AppSettings.SetProperty("PushMessage", textForNotification.ToString());
                AppSettings.SetProperty("PushIconNumber", iconNumberString.ToString());
                AppSettings.SetProperty("PushExtra", extraString.ToString());

                // Display notification
                var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
                // Posting with the tag and id of an existing notification replaces it instead of
                // adding a second one.
                notificationManager.Notify(tag, id, notificationBuilder.Build());

                // In the foreground the message is also shown in-app, but only when the category
                // is an integer defined in PushNotificationCategory; "abc" or an undefined number
                // skips this step.
                if (Helper.IsForeground() && int.TryParse(category, out int categoryNumber))
                {
                    if (Enum.IsDefined(typeof(PushNotificationCategory), categoryNumber))
                    {
                        PushNotificationCategory typeCategory = (PushNotificationCategory)categoryNumber;
                        App.ShowMessage(typeCategory, id.ToString(), titleForNotification, textForNotification, iconNumberString, extraString, true);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure is written to debug output and the notification is dropped, while
                // settings written before the failure remain.
                System.Diagnostics.Debug.WriteLine("ShowNotification: " + ex.Message);
            }
        }

        /// <summary>
        /// Increments the persisted LastNotificationID and returns it, wrapping from int.MaxValue
        /// to int.MinValue instead of overflowing; for example, a stored 41 is stored and returned
        /// as 42.
        /// </summary>
        private int GetNotifyID()
        {
            int lastId = AppSettings.GetIntegerProperty("LastNotificationID");
            lastId = lastId == int.MaxValue ? int.MinValue : lastId + 1;
            AppSettings.SetIntegerProperty("LastNotificationID", lastId);
            return lastId;
        }

        /// <summary>
        /// Process "localized" parameter sent in push message
        /// </summary>
        private void ResolveLocalizedParameters(NotificationCompat.Builder notificationBuilder, IDictionary<string, object> parameters)
        {
            // Looks up a string resource by name and formats it with the arguments. It returns
            // null when formatting fails or no resource matches, in which case GetIdentifier
            // yields 0 and GetString throws NotFoundException.
            string GetLocalizedString(string name, string[] arguments)
            {
                var context = notificationBuilder.MContext;
                var resources = context.Resources;
                var key = resources.GetIdentifier(name, "string", context.PackageName);

                try
                {
                    // Null arguments are dropped, which shifts the later ones onto earlier
                    // placeholders; a null array formats with no arguments at all.
                    return resources.GetString(key, arguments?.Where(it => it != null).Select(it => new Java.Lang.String(it)).Cast<Java.Lang.Object>().ToArray() ?? new Java.Lang.Object[0]);
                }
                catch (Java.Util.IllegalFormatException)
                {
                    return null;
                }
                catch (Android.Content.Res.Resources.NotFoundException)
                {
                    return null;
                }
            }

            if (parameters.TryGetValue("title_loc_key", out object titleLocKey))
            {
                parameters.TryGetValue("title_loc_args", out object titleLocArgs);
                // Arguments are used only when the payload value is a string[]. Any other type,
                // such as a single string, becomes null and formats with no arguments.
                string localizedTitle = GetLocalizedString($"{titleLocKey}", titleLocArgs as string[]);

                if (localizedTitle != null)
                {
                    notificationBuilder.SetContentTitle(localizedTitle);
                }
            }

            if (parameters.TryGetValue("body_loc_key", out object bodyLocKey))
            {
                parameters.TryGetValue("body_loc_args", out object bodyLocArgs);
                string localizedBody = GetLocalizedString($"{bodyLocKey}", bodyLocArgs as string[]);

                if (localizedBody != null)
                {
                    notificationBuilder.SetContentText(localizedBody);
                }
            }
        }



        /// <summary>
        /// A non-numeric id parses to 0, so the notification with id 0 under the fixed tag is
        /// cancelled.
        /// </summary>
        public void DeleteNotification(string notificationID)
        {
            int id = 0;
            int.TryParse(notificationID, out id);

            Context context = Application.Context;
            var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            notificationManager.Cancel("weldevan", id);
        }
    }
}
