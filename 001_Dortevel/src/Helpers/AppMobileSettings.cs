/*
 * Persists app settings and user data through two Xamarin.Essentials stores: Preferences for
 * flags, counters and plain texts, and SecureStorage for tokens and personal fields. Each key is a
 * private constant, and each value is a static property whose getter supplies a fixed default when
 * the key was never written. The generic SetProperty/GetProperty and
 * SetSecureProperty/GetSecureProperty methods reach either store by an arbitrary key. Secure
 * getters wait on the async read with .Result, so they can be used as ordinary synchronous
 * properties. ClearAll wipes both stores, while ClearAllPreferences and ClearAllSecure each reset
 * only one.
 */
using System;
using Dortevel.Model;
using Xamarin.Essentials;
using Xamarin.Forms;
namespace Dortevel.Helpers
{
    public static class AppMobileSettings
    {

        /// <summary>
        /// The key texts, not the constant names, are what gets persisted, so changing a text
        /// leaves earlier saved values unread under the new key. Several properties differ from
        /// their key text; for example, ChatsWithUnreadMessageCount reads the key
        /// "ConversationsWithUnreadMessageCount".
        /// </summary>
        const string IsLogin_propertyName = "IsLogin";
        const string IsGuestUser_propertyName = "IsGuestUser";

        const string IsAppleLoginIn_propertyName = "IsAppleLoginIn";
        const string IsFacebookLoginIn_propertyName = "IsFacebookLoginIn";
        const string IsGoogleLoginIn_propertyName = "IsGoogleLoginIn";
        const string HasRunBefore_propertyName    = "HasRunBefore";
        const string ReloadToken_propertyName     = "ReloadToken";
        const string AppleUserId_propertyName     = "AppleUserId";
        const string SettingsUse24hrs_propertyName = "SettingsUse24hrs";
        const string CurrentLenguage_propertyName = "CurrentLenguage";
        const string ConversationsWithUnreadMessageCount_propertyName = "ConversationsWithUnreadMessageCount";
        const string DeviceToken_propertyName = "DeviceToken";
        const string StatusBarHeight_propertyName = "StatusBarHeight";
        const string HeadingChatDateFormat_propertyName = "HeadingChatDateFormat";
        const string IsStoresTerrazas_propertyName = "IsStoresTerrazas";

        //SecureStorage 

        const string IdToken_propertyName                 = "IdToken";
        /// <summary>
        /// This constant backs the FirebaseDisplayName property with the key text
        /// "FirebaseDisplayName", while IdTokenFirebase above is stored under the shorter key
        /// "IdToken".
        /// </summary>
        const string Namen_propertyName                   = "FirebaseDisplayName";
        const string VirtualCardNumber_propertyName       = "VirtualCardNumber";
        const string TokenExpirationTime_propertyName     = "TokenExpirationTime";
        const string ApiToken_propertyName                = "ApiToken";
        const string UserId_propertyName                  = "UserId";
        const string OpenPayUserId_propertyName           = "OpenPayUserId";
        const string UserName_propertyName                = "UserName";
        const string UserFatherLastName_propertyName      = "UserFatherLastName";
        const string UserMotherLastName_propertyName      = "UserMotherLastName";
        const string UserPhone_propertyName               = "UserPhone";
        const string UserBirthdate_propertyName           = "UserBirthdate";
        const string UserGender_propertyName              = "UserGender";
        const string UserEmail_propertyName               = "UserEmail";
        const string UserPassword_propertyName            = "UserPassword";
        const string UserPictureUrl_propertyName          = "UserPictureUrl";
        const string UserDisplayname_propertyName         = "UserDisplayname";
        const string UserLevel_propertyName               = "UserLevel";
        const string UserPoints_propertyName              = "UserPoints";
        const string UserCurrentVisits_propertyName       = "UserCurrentVisits";
        const string UserBarCode_propertyName              = "UserBarCode";
        /// <summary>
        /// Although it sits under the SecureStorage heading, this key and the next three back
        /// Preferences properties (UserMembershipType, IsUserMembershipActive, ShowMembership,
        /// IsUserMembershipCanceled). ClearAllSecure therefore leaves them as they are, and only
        /// ClearAllPreferences resets them.
        /// </summary>
        const string UserMembershipType_propertyName       = "UserMembershipType";
        const string IsUserMembershipActive_propertyName   = "IsUserMembershipActive";
        const string ShowMembership_propertyName           = "ShowMembership";
        const string IsUserMembershipCanceled_propertyName = "IsUserMembershipCanceled";
        const string PhoneVerificationId_propertyName = "PhoneVerificationId";
        const string PhoneVerificationCode_propertyName = "PhoneVerificationCode";
        const string OpenPayDeviceSessionId_propertyName = "OpenPayDeviceSessionId";
       


        /// <summary>
        /// These keys back Preferences properties from Tycos1 through IsOpenNPS. Their texts
        /// default to empty, their integers to 0 and their flags to false.
        /// </summary>
        const string Tycos1_propertyName = "TYCOS1";
        const string Tycos2_propertyName = "TYCOS2";
        const string AvisoPrivacidad_propertyName = "AvisoPrivacidad";
        const string TiendaNombre_propertyName = "TiendaNombre";
        const string TiendaLogoBlanco_propertyName = "TiendaLogoBlanco";
        const string TiendaLogoNegro_propertyName = "TiendaLogoNegro";
        const string TextoExperiencia_propertyName = "TextoExperiencia";
        const string OpinionOpcion_propertyName = "OpinionOpcion";
        const string StarOpcion_propertyName = "StarOpcion";
        const string NpsScoreId_propertyName = "NpsScoreId";
        const string IsNPS_propertyName = "IsNPS";
        const string IsOpenNPS_propertyName = "IsOpenNPS";

        const string Store_propertyName = "StoreNumber";
        const string TicketNumber_propertyName = "TicketNumber";

       


        const string IsBrowserOpen_propertyName = "IsBrowserOpen";

        /// <summary>
        /// Preferences are cleared first and SecureStorage second. If the first clear throws, the
        /// second never runs and the secure values survive.
        /// </summary>
        public static void ClearAll()
        {
            ClearAllPreferences();
            ClearAllSecure();
        }
        public static void ClearAllPreferences()
        {
            Xamarin.Essentials.Preferences.Clear();
        }
        public static void ClearAllSecure()
        {
            SecureStorage.RemoveAll();
        }

        /// <summary>
        /// Generic Preferences access under any key. The overload is chosen by the type of the
        /// value or default, so a key written as a string must be read through the string overload,
        /// and a key written as a bool through the bool overload.
        /// </summary>
        public static void SetProperty(string name, string value)
        {
            Preferences.Set(name, value);
        }
        public static void SetProperty(string name, bool value)
        {
            Preferences.Set(name, value);
        }
        /// <summary>
        /// Returns defaultValue, which is false unless the caller passes another, when the key was
        /// never set or after ClearAllPreferences.
        /// </summary>
        public static bool GetProperty(string name, bool defaultValue = false)
        {
            return Preferences.Get(name, defaultValue);

        }
        /// <summary>
        /// An unset key yields defaultValue, which is empty text unless the caller supplies a
        /// different one.
        /// </summary>
        public static string GetProperty(string name, string defaultValue = "")
        {
            return Preferences.Get(name, defaultValue);

        }

        /// <summary>
        /// This is async void, so callers cannot await it and continue as soon as the write has
        /// started. Any exception from the write is caught and printed to the console with the key
        /// name; it is never rethrown.
        /// </summary>
        public static async void SetSecureProperty(string name, string value)
        {
            try
            {
                await SecureStorage.SetAsync(name, value);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"<<<<<<<<<<< SetSecureProperty Error: {name}");
                Console.WriteLine(ex);
            }
        }
        public static string GetSecureProperty(string name, string defaultValue = "")
        {
            // Blocks until the async read completes. SecureStorage yields null for a key that was
            // never stored, and that null falls back to defaultValue; for example, a missing key
            // read with the default "x" returns "x".
            var result = SecureStorage.GetAsync(name).Result ?? defaultValue;
            return result;
        }

        /// <summary>
        /// Stores booleans as "1" or "0" text, since SecureStorage holds strings only. As in the
        /// string overload, errors here are only logged, never thrown.
        /// </summary>
        public static async void SetSecureProperty(string name, bool value)
        {
            try
            {
                await SecureStorage.SetAsync(name, value == true ? "1" : "0");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"<<<<<<<<<<< SetSecureProperty Error: {name}");
                Console.WriteLine(ex);
            }
        }
        public static bool GetSecureProperty(string name)
        {
            // Only the exact text "1" reads as true. A missing key (null), "0", and any other
            // text, such as "true" written through the string overload, all read as false.
            return SecureStorage.GetAsync(name)?.Result == "1";
        }

        /// <summary>
        /// This flag and the other Preferences flags below read false on a fresh install or after
        /// ClearAllPreferences, unless the getter names another default.
        /// </summary>
        public static bool IsLogin
        {
            get { return Preferences.Get(IsLogin_propertyName, false); }
            set { Preferences.Set(IsLogin_propertyName, value); }
        }

        /// <summary>
        /// Whether the store's own review prompt may be used for the app rating.
        /// </summary>
        public static bool NativeRateSably
        {
            // Unlike the other properties, this one is keyed by its own name through nameof
            // instead of a constant. It defaults to true, so a fresh install reads true until
            // something sets false.
            get { return Preferences.Get(nameof(NativeRateSably), true); }
            set { Preferences.Set(nameof(NativeRateSably), value); }
        }

        public static bool IsGuestUser
        {
            get { return Preferences.Get(IsGuestUser_propertyName, false); }
            set { Preferences.Set(IsGuestUser_propertyName, value); }
        }
        public static bool IsAppleLoginIn
        {
            get { return Preferences.Get(IsAppleLoginIn_propertyName, false); }
            set { Preferences.Set(IsAppleLoginIn_propertyName, value); }

        }

        public static bool IsFacebookLoginIn
        {
            get { return Preferences.Get(IsFacebookLoginIn_propertyName, false); }
            set { Preferences.Set(IsFacebookLoginIn_propertyName, value); }

        }
        public static bool IsGoogleLoginIn
        {
            get { return Preferences.Get(IsGoogleLoginIn_propertyName, false); }
            set { Preferences.Set(IsGoogleLoginIn_propertyName, value); }

        }

        /// <summary>
        /// Reads false until something sets it. A first launch therefore looks the same as a launch
        /// right after ClearAll or ClearAllPreferences.
        /// </summary>
        public static bool HasRunBefore
        {
            get { return Preferences.Get(HasRunBefore_propertyName, false); }
            set { Preferences.Set(HasRunBefore_propertyName, value); }
        }

        public static bool ReloadToken
        {
            get { return Preferences.Get(ReloadToken_propertyName, false); }
            set { Preferences.Set(ReloadToken_propertyName, value); }
        }

        /// <summary>
        /// Kept in Preferences rather than SecureStorage, and reads empty text when unset.
        /// </summary>
        public static string AppleUserId
        {
            get { return Preferences.Get(AppleUserId_propertyName, string.Empty); }
            set { Preferences.Set(AppleUserId_propertyName, value); }
        }

        public static bool SettingsUse24hrs
        {
            get { return Preferences.Get(SettingsUse24hrs_propertyName, false); }
            set { Preferences.Set(SettingsUse24hrs_propertyName, value); }
        }

        /// <summary>
        /// Reads empty text when no value has been stored.
        /// </summary>
        public static string CurrentLenguage
        {
            get { return Preferences.Get(CurrentLenguage_propertyName, ""); }
            set { Preferences.Set(CurrentLenguage_propertyName, value); }
        }

        /// <summary>
        /// The property name differs from its key "ConversationsWithUnreadMessageCount". The count
        /// is held as text and reads "0" when unset, so it must be parsed before any arithmetic.
        /// </summary>
        public static string ChatsWithUnreadMessageCount
        {
            get { return Preferences.Get(ConversationsWithUnreadMessageCount_propertyName, "0"); }
            set { Preferences.Set(ConversationsWithUnreadMessageCount_propertyName, value); }
        }
        public static string DeviceToken
        {
            get { return Preferences.Get(DeviceToken_propertyName, ""); }
            set { Preferences.Set(DeviceToken_propertyName, value); }
        }


        public static string StatusBarHeight
        {
            // Held as text, with "20" returned when nothing was stored, so readers parse it to get
            // a number.
            get { return Preferences.Get(StatusBarHeight_propertyName, "20"); }
            set { Preferences.Set(StatusBarHeight_propertyName, value); }
        }

        public static string HeadingChatDateFormat
        {
            // The default is a .NET custom date format string, used whenever no other format has
            // been stored.
            get { return Preferences.Get(HeadingChatDateFormat_propertyName, "MMMMM d, yyyy"); }
            set { Preferences.Set(HeadingChatDateFormat_propertyName, value); }
        }

        public static bool IsStoresTerrazas
        {
            get { return Preferences.Get(IsStoresTerrazas_propertyName, false); }
            set { Preferences.Set(IsStoresTerrazas_propertyName, value); }
        }

        //
        // SecureStorage
        //
        public static string IdTokenFirebase {
            // Each secure getter here blocks until SecureStorage answers and maps a missing key
            // (null) to empty text, so callers never receive null. Each setter hands the value to
            // SetAsync and returns without awaiting the returned task, so the write may still be
            // running and nothing in this class observes its outcome.
            get { return SecureStorage.GetAsync(IdToken_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(IdToken_propertyName, value); }
        }
        public static string FirebaseDisplayName {
            get { return SecureStorage.GetAsync(Namen_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(Namen_propertyName, value); }
        }
        public static string VirtualCardNumber {
            get { return SecureStorage.GetAsync(VirtualCardNumber_propertyName).Result ?? ""; }
            // null is replaced with empty text before the write. UserId and OpenPayUserId do the
            // same, while the other secure setters pass the value on as given.
            set { SecureStorage.SetAsync(VirtualCardNumber_propertyName, value??""); }
        }
        public static string TokenExpirationTime {
            get { return SecureStorage.GetAsync(TokenExpirationTime_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(TokenExpirationTime_propertyName, value); }
        }
        public static string ApiToken {
            get { return SecureStorage.GetAsync(ApiToken_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(ApiToken_propertyName, value); }
        }                // ApiToken                string
        /// <summary>
        /// The UserId key lives in SecureStorage, so ClearAllSecure or ClearAll resets it to empty
        /// text, and ClearAllPreferences alone does not.
        /// </summary>
        public static string UserId {
            get { return SecureStorage.GetAsync (UserId_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(UserId_propertyName, value??""); }
        }                  // UserId                  string
        public static string OpenPayUserId {
            get { return SecureStorage.GetAsync(OpenPayUserId_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(OpenPayUserId_propertyName, value ?? ""); }
        }           // OpenPayUserId           string
        public static string UserName {
            get { return SecureStorage.GetAsync(UserName_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync (UserName_propertyName, value); }
        }                // UserName                string
        public static string UserFatherLastName {
            get { return SecureStorage.GetAsync(UserFatherLastName_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(UserFatherLastName_propertyName, value); }
        }      // UserFatherLastName      string
        public static string UserMotherLastName {
            get { return SecureStorage.GetAsync(UserMotherLastName_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(UserMotherLastName_propertyName, value); }
        }      // UserMotherLastName      string
        public static string UserPhone {
            get { return SecureStorage.GetAsync(UserPhone_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(UserPhone_propertyName, value); }
        }               // UserPhone               string
        public static string UserBirthdate {
            get { return SecureStorage.GetAsync(UserBirthdate_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(UserBirthdate_propertyName, value); }
        }           // UserBirthdate           string
        public static string UserGender {
            get { return SecureStorage.GetAsync(UserGender_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(UserGender_propertyName, value); }
        }                // UserGender              string
        public static string UserEmail {
            get { return SecureStorage.GetAsync(UserEmail_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(UserEmail_propertyName, value); }
        }                 // UserEmail               string
        public static string UserPassword {
            get { return SecureStorage.GetAsync(UserPassword_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(UserPassword_propertyName, value); }
        }            // UserPassword            string
        public static string UserPictureUrl {
            get { return SecureStorage.GetAsync(UserPictureUrl_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(UserPictureUrl_propertyName, value); }
        }          // UserPictureUrl          string
        public static string UserDisplayname {
            get { return SecureStorage.GetAsync(UserDisplayname_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(UserDisplayname_propertyName, value); }
        }         // UserDisplayname         string
        public static string UserLevel {
            get { return SecureStorage.GetAsync(UserLevel_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(UserLevel_propertyName, value); }
        }               // UserLevel               string
        public static string UserPoints {
            get { return SecureStorage.GetAsync(UserPoints_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(UserPoints_propertyName, value); }
        }              // UserPoints              string
        public static string UserCurrentVisits {
            get { return SecureStorage.GetAsync(UserCurrentVisits_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(UserCurrentVisits_propertyName, value); }
        }       // UserCurrentVisits       string
        public static string UserBarCode {
            get { return SecureStorage.GetAsync(UserBarCode_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(UserBarCode_propertyName, value); }
        }              // UserBarCode             string
        /// <summary>
        /// Stored in Preferences as the enum's int value. An unset key reads 0, which casts to
        /// whichever Membership member has value 0, or to an unnamed value if none does.
        /// Renumbering the enum would reinterpret choices that were already saved.
        /// </summary>
        public static Membership UserMembershipType {
            get { return (Membership)Preferences.Get(UserMembershipType_propertyName, 0); }
            set { Preferences.Set(UserMembershipType_propertyName, (int)value); }
        }  // UserMembershipType      Membership


        /// <summary>
        /// The membership flags live in Preferences like the ordinary flags and read false when
        /// unset.
        /// </summary>
        public static bool IsUserMembershipActive {
            get { return Preferences.Get(IsUserMembershipActive_propertyName, false); }
            set { Preferences.Set(IsUserMembershipActive_propertyName, value); }
        }   // IsUserMembershipActive  bool
        public static bool ShowMembership
        {

            get { return Preferences.Get(ShowMembership_propertyName, false); }
            set { Preferences.Set(ShowMembership_propertyName, value); }

        }

        public static bool IsUserMembershipCanceled {
            get { return Preferences.Get(IsUserMembershipCanceled_propertyName, false); }
            set { Preferences.Set(IsUserMembershipCanceled_propertyName, value); }
        } // IsUserMembershipCanceled  bool
        /// <summary>
        /// Stored in SecureStorage, read as empty text when absent, and written without awaiting,
        /// like the other secure properties.
        /// </summary>
        public static string PhoneVerificationId {
            get { return SecureStorage.GetAsync(PhoneVerificationId_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(PhoneVerificationId_propertyName, value); }
        }          // PhoneVerificationId     string
        public static string PhoneVerificationCode {
            get { return SecureStorage.GetAsync(PhoneVerificationCode_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(PhoneVerificationCode_propertyName, value); }
        }        // PhoneVerificationCode   string

        public static string OpenPayDeviceSessionId {
            get { return SecureStorage.GetAsync(OpenPayDeviceSessionId_propertyName).Result ?? ""; }
            set { SecureStorage.SetAsync(OpenPayDeviceSessionId_propertyName, value); }
        }     // OpenPayDeviceSessionId  string


        /// <summary>
        /// The texts from Tycos1 to TextoExperiencia are held in Preferences and read empty when
        /// unset, so empty text and "never stored" look the same.
        /// </summary>
        public static string Tycos1 
        {
            get{ return Preferences.Get(Tycos1_propertyName, ""); }
            set { Preferences.Set(Tycos1_propertyName, value); }
        }

        public static string Tycos2 
        {
            get { return Preferences.Get(Tycos2_propertyName, ""); }
            set { Preferences.Set(Tycos2_propertyName, value); }
        }

        public static string AvisoPrivacidad 
        {
            get { return Preferences.Get(AvisoPrivacidad_propertyName, ""); }
            set { Preferences.Set(AvisoPrivacidad_propertyName, value); }
        }

        public static string TiendaNombre
        {
            get { return Preferences.Get(TiendaNombre_propertyName, ""); }
            set { Preferences.Set(TiendaNombre_propertyName, value); }
        }

        public static string TiendaLogoBlanco
        {
            get { return Preferences.Get(TiendaLogoBlanco_propertyName, ""); }
            set { Preferences.Set(TiendaLogoBlanco_propertyName, value); }
        }

        public static string TiendaLogoNegro
        {
            get { return Preferences.Get(TiendaLogoNegro_propertyName, ""); }
            set { Preferences.Set(TiendaLogoNegro_propertyName, value); }
        }

        public static string TextoExperiencia
        {
            get { return Preferences.Get(TextoExperiencia_propertyName, ""); }
            set { Preferences.Set(TextoExperiencia_propertyName, value); }
        }

        /// <summary>
        /// These integers default to 0 when never stored, so a stored 0 cannot be told apart from
        /// an unset key.
        /// </summary>
        public static int OpinionOpcion
        {
            get { return Preferences.Get(OpinionOpcion_propertyName, 0); }
            set { Preferences.Set(OpinionOpcion_propertyName, value); }
        }

        public static int StarOpcion
        {
            get { return Preferences.Get(StarOpcion_propertyName, 0); }
            set { Preferences.Set(StarOpcion_propertyName, value); }
        }

        public static int NpsScoreId
        {
            get { return Preferences.Get(NpsScoreId_propertyName, 0); }
            set { Preferences.Set(NpsScoreId_propertyName, value); }
        }

        /// <summary>
        /// IsNPS and IsOpenNPS are independent Preferences flags, and each reads false until set.
        /// </summary>
        public static bool IsNPS
        {
            get { return Preferences.Get(IsNPS_propertyName, false); }
            set { Preferences.Set(IsNPS_propertyName, value); }
        }

        public static bool IsOpenNPS
        {
            get { return Preferences.Get(IsOpenNPS_propertyName, false); }
            set { Preferences.Set(IsOpenNPS_propertyName, value); }
        }

        /// <summary>
        /// The property is named StoreNumber and its constant Store_propertyName, but the persisted
        /// key text is "StoreNumber".
        /// </summary>
        public static string StoreNumber
        {
            get { return Preferences.Get(Store_propertyName, ""); }
            set { Preferences.Set(Store_propertyName, value); }
        }

        public static string TicketNumber
        {
            get { return Preferences.Get(TicketNumber_propertyName, ""); }
            set { Preferences.Set(TicketNumber_propertyName, value); }
        }

        /// <summary>
        /// Defaults to false. Because it lives in Preferences, a true value survives app restarts
        /// until it is set false or the preferences are cleared.
        /// </summary>
        public static bool IsBrowserOpen
        {
            get { return Preferences.Get(IsBrowserOpen_propertyName, false); }
            set { Preferences.Set(IsBrowserOpen_propertyName, value); }
        }
    }
}
