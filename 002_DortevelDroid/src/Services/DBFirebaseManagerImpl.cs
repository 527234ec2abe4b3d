/*
 * Writes a user's profile to Firebase Realtime Database under usersInfo/{Id} and reports the
 * outcome through an optional callback. SaveUserInfo turns the model into a map with
 * DortevelUserAndroid.ToDictionary and merges it into that node. GetUserInfo and UpdateUserInfo
 * finish without doing any work. The class is registered with the Forms DependencyService.
 */
using Android.Gms.Common.Apis;
using Firebase.Database;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Java.Lang;
using Dortevel.Model;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(Dortevel.Droid.Services.DBFirebaseManagerImpl))]

namespace Dortevel.Droid.Services
{
    public class DBFirebaseManagerImpl : Dortevel.Services.IDBFirebaseManager
    {
        public DBFirebaseManagerImpl()
        {
        }

        public async Task SaveUserInfo(DortevelUser user, System.Action<bool> OnCompleted = null)
        {
            try
            {
                // A null user skips the write. Like an exception, it falls through to the false
                // callback below.
                if (user != null)
                {
                    using (var mRootFirebaseDatabase = FirebaseDatabase.Instance?.Reference)
                    {
                        // UpdateChildrenAsync merges, writing only the keys in the map. For
                        // example, a user with only Email and Names set updates email and names
                        // and leaves every other stored child unchanged.
                        await mRootFirebaseDatabase.Child("usersInfo/" + user.Id).UpdateChildrenAsync(DortevelUserAndroid.ToDictionary(user));
                        OnCompleted?.Invoke(true);
                        // Returning here keeps the false callback below from also firing after a
                        // success.
                        return;
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
            OnCompleted?.Invoke(false);
        }
        public async Task GetUserInfo(DortevelUser dortevelUser, System.Action<bool> OnCompleted = null)
        {
        }
        public Task UpdateUserInfo(DortevelUser dortevelUser, System.Action<bool> OnCompleted = null)
        {
            return Task.CompletedTask;
        }
    }


    public class DortevelUserAndroid
    {
        /// <summary>
        /// Builds the map of Java strings that Firebase takes. Each field is added only if it is
        /// not null, empty or whitespace. A null user returns null.
        /// </summary>
        public static Dictionary<string, Java.Lang.Object> ToDictionary(DortevelUser m)
        {
            if (m != null)
            {
                var dictionary = new Dictionary<string, Java.Lang.Object>();
                if (!string.IsNullOrWhiteSpace(m?.Email))
                    dictionary.Add("email", new Java.Lang.String(m?.Email));

                if (!string.IsNullOrWhiteSpace(m?.Names))
                    dictionary.Add("names", new Java.Lang.String(m?.Names));

                if (!string.IsNullOrWhiteSpace(m?.FirstLastName))
                    dictionary.Add("firstLastname", new Java.Lang.String(m?.FirstLastName));

                if (!string.IsNullOrWhiteSpace(m?.LastName))
                    dictionary.Add("lastname", new Java.Lang.String(m?.LastName));

                if (!string.IsNullOrWhiteSpace(m?.Gender))
                    dictionary.Add("gender", new Java.Lang.String(m?.Gender));

                if (!string.IsNullOrWhiteSpace(m?.BirthDate))
                    dictionary.Add("birthdate", new Java.Lang.String(m?.BirthDate));

                if (!string.IsNullOrWhiteSpace(m?.HasCard))
                    dictionary.Add("hasCard", new Java.Lang.String(m?.HasCard));

                if (!string.IsNullOrWhiteSpace(m?.CardNumber))
                    dictionary.Add("cardNumber", new Java.Lang.String(m?.CardNumber));
                return dictionary;
            }
            return null;
        }
    }
}
