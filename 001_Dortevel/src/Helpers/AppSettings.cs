/*
 * Keeps a settings store on Xamarin.Forms' Application.Current.Properties dictionary, apart from
 * the Xamarin.Essentials Preferences used by AppMobileSettings. Public constants name the keys,
 * and typed getters and setters read and write string, bool and int values under them. Each setter
 * inserts or replaces the entry and then calls SavePropertiesAsync to persist the dictionary. Each
 * getter returns null, false or 0 when its key is absent. Every member dereferences
 * Application.Current, so none of them can run before the application object exists.
 */
using System;
using Xamarin.Forms;

namespace Dortevel.Helpers
{
    public class AppSettings
    {
        /// <summary>
        /// The string values, not the constant names, are the persisted keys; IsFacebookLoginIn,
        /// for instance, stores under "IsFacebbokLoginIn". Changing any of these texts would leave
        /// values saved earlier unread.
        /// </summary>
        public const string IsLoginIn                  = "IsLoginIn";
        public const string IsInvite                  = "IsInvite";
        public const string UrlPicture                 = "UrlPicture";
        public const string IsFacebookLoginIn          = "IsFacebbokLoginIn";
        public const string FacebookUserId             = "FacebookUserId";
        public const string LoginDate                  = "LoginDate";
        public const string AppToken                   = "AppToken";
        public const string IdUser                     = "IdUser";
        public const string UserBarCode                = "UserBarCode";
        public const string Email                      = "Email";
        public const string Password                   = "Password";
        public const string UserName                   = "UserName";
        public const string UserBirthDay               = "UserBirthDay";
        public const string UserLastName               = "UserLastName";
        public const string UserProfileGotLastName     = "UserProfileGotLastName";
        public const string LastNotificationID         = "LastNotificationID";
        public const string NavigatetoPush             = "NavigatetoPush";
        public const string NavigatetoPushNPS          = "NavigatetoPushNPS";
        public const string NavigatetoPushTitle        = "NavigatetoPushTitle";
        public const string NavigatetoPushMessage      = "NavigatetoPushMessage";
        public const string ResetPassword              = "ResetPassword";
        public const string ShowStores                 = "ShowStores";
        public const string ShowHome                   = "ShowHome";
        public const string IconNotificationBadge      = "IconNotificationBadge";
        public const string DeviceToken                = "DeviceToken";
        public const string ReloadEncuestas            = "ReloadEncuestas";
        public const string IsEnabled_WeWantToMeetYou   = "IsEnabled_WeWantToMeetYou";
        public const string HighestScoreConito          = "HighestScoreConito";
        public const string HighestScoreFlappyBird      = "HighestScoreFlappyBird";

        /// <summary>
        /// Casts the stored object to string. A key last written by SetBoleanProperty or
        /// SetIntegerProperty therefore throws InvalidCastException here, and a key never written
        /// returns null rather than empty text.
        /// </summary>
        public static string GetProperty(string name)
        {
            if (Application.Current.Properties.ContainsKey(name))
            {
                return (string)Application.Current.Properties[name];
            }
            return null;
        }
        /// <summary>
        /// This is async void, so it returns to the caller at the first await, before the save
        /// finishes. Failures in the update or the save are only written to the console.
        /// </summary>
        public static async void SetProperty(string name, string value)
        {
            try
            {
                if (Application.Current.Properties.ContainsKey(name))
                {
                    Application.Current.Properties[name] = value;
                }
                else
                {
                    Application.Current.Properties.Add(name, value);
                }
                await Application.Current.SavePropertiesAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// Any exception, including a failed unboxing cast when the key holds a string or an int,
        /// is swallowed and reported as false, the same result as a missing key.
        /// </summary>
        public static bool GetBoleanProperty(string name)
        {
            try
            {
                if (Application.Current.Properties.ContainsKey(name))
                {
                    return (bool)Application.Current.Properties[name];
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Unlike the string and int setters, this method has no try/catch around the update and
        /// the save.
        /// </summary>
        public static async void SetBoleanProperty(string name, bool value)
        {
            if (Application.Current.Properties.ContainsKey(name))
            {
                Application.Current.Properties[name] = value;
            }
            else
            {
                Application.Current.Properties.Add(name, value);
            }
            await Application.Current.SavePropertiesAsync();
        }
        /// <summary>
        /// There is no try/catch here, so a key holding a non-int value, such as one written by
        /// SetProperty, makes the unboxing cast throw InvalidCastException.
        /// </summary>
        public static int GetIntegerProperty(string name)
        {
            if (Application.Current.Properties.ContainsKey(name))
            {
                return (int)Application.Current.Properties[name];
            }
            return 0;
        }
        public static async void SetIntegerProperty(string name, int value)
        {
            try
            {
                if (Application.Current.Properties.ContainsKey(name))
                {
                    Application.Current.Properties[name] = value;
                }
                else
                {
                    Application.Current.Properties.Add(name, value);
                }
                await Application.Current.SavePropertiesAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
