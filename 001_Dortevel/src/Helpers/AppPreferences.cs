/*
 * Stores typed values in the device preferences as JSON text, written by Set and read back by Get
 * through one shared instance.
 */
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Dortevel.Helpers
{
    /// <summary>
    /// Typed values in the device preferences, kept as JSON text.
    /// </summary>
    public class AppPreferences
    {
        public static AppPreferences CurrentInstance { get; } = new AppPreferences();

        public T Get<T>(string key, T defaultValue)
        {
            var text = Preferences.Get(key, null);
            // A key that was never set returns defaultValue; any stored text is deserialized as T,
            // so it must be JSON for that type.
            return text == null ? defaultValue : JsonConvert.DeserializeObject<T>(text);
        }

        public void Set<T>(string key, T value)
        {
            Preferences.Set(key, JsonConvert.SerializeObject(value));
        }
    }
}
