/*
 * Static helpers that keep no state of their own; the stored level goes through AppMobileSettings.
 * Each validator returns a bool and puts a message in its out parameter, which stays empty on
 * success. The level pair stores the server's raw id and maps it to a level again on every read.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Dortevel.Enums;
using Dortevel.Resx;
using Xamarin.Essentials;

namespace Dortevel.Helpers
{
    /// <summary>
    /// Shared checks used by the forms (e-mail and password rules), the level mapping between the
    /// server's level ids and MiDortevelLevel, permission requests and bundled documents.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// ValidatePassword uses this constant both for the rule and for its message, so changing
        /// it changes both.
        /// </summary>
        public const int MinPasswordLength = 6;

        public static bool ValidateEmail(string email, out string message)
        {
            message = string.Empty;
            if (string.IsNullOrWhiteSpace(email))
            {
                message = AppResources.ErrorCorreoEnBlanco;
                return false;
            }
            if (!Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
            {
                message = AppResources.ErrorPleaseEnterValidEmail;
                return false;
            }
            return true;
        }

        public static bool ValidatePassword(string password, out string message)
        {
            message = string.Empty;
            // Whitespace-only text always fails, but spaces inside real text count toward the
            // length, so "  ab12" passes at six characters.
            if (string.IsNullOrWhiteSpace(password) || password.Length < MinPasswordLength)
            {
                message = $"La contraseña debe tener al menos {MinPasswordLength} caracteres";
                return false;
            }
            return true;
        }

        public static bool ValidateRepeatPassword(string repeatPassword, string password, out string message)
        {
            message = string.Empty;
            // The two values are compared exactly, with no trimming, so two nulls count as equal
            // and pass.
            if (repeatPassword != password)
            {
                message = AppResources.LabelPasswordsDoNotMatch;
                return false;
            }
            return true;
        }

        public static bool IsUrlValid(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        public static async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission) where T : Permissions.BasePermission
        {
            // The user is asked only when permission isn't already granted; the request's answer
            // is returned, so callers must still check for Granted.
            var status = await permission.CheckStatusAsync();
            if (status != PermissionStatus.Granted)
                status = await permission.RequestAsync();
            return status;
        }

        /// <summary>
        /// Maps a server level id (AppResources.LevelNServerID, compared without case) to its level;
        /// an unknown or empty id gives None.
        /// </summary>
        public static MiDortevelLevel GetLevelFromServerId(string serverId)
        {
            // The id is trimmed and then compared with Level1 through Level4 in order, so the
            // first match wins.
            var id = serverId?.Trim();
            if (string.Equals(id, AppResources.Level1ServerID, StringComparison.OrdinalIgnoreCase))
                return MiDortevelLevel.Level1;
            if (string.Equals(id, AppResources.Level2ServerID, StringComparison.OrdinalIgnoreCase))
                return MiDortevelLevel.Level2;
            if (string.Equals(id, AppResources.Level3ServerID, StringComparison.OrdinalIgnoreCase))
                return MiDortevelLevel.Level3;
            if (string.Equals(id, AppResources.Level4ServerID, StringComparison.OrdinalIgnoreCase))
                return MiDortevelLevel.Level4;
            return MiDortevelLevel.None;
        }

        public static void SetLevelToLocalStringFromServerId(string serverId)
        {
            // The raw id is stored rather than the mapped level, and null is saved as an empty
            // string; the mapping runs again each time the level is read.
            AppMobileSettings.UserLevel = serverId ?? string.Empty;
        }

        public static MiDortevelLevel GetLevelFromLocalString()
        {
            return GetLevelFromServerId(AppMobileSettings.UserLevel);
        }

        public static async Task<string> ReadTextResourceFromAssembly(string resourceName)
        {
            // resourceName must be the full manifest name of a resource in this assembly.
            using (var stream = typeof(Helper).GetTypeInfo().Assembly.GetManifestResourceStream(resourceName))
            {
                // When no resource has that name an empty string is returned instead of an
                // exception, so callers can't tell it apart from an empty document.
                if (stream == null)
                    return string.Empty;
                using (var reader = new StreamReader(stream))
                    return await reader.ReadToEndAsync();
            }
        }
    }
}
