// Stands in for the device APIs of the Xamarin.Essentials package, whose netstandard build throws
// NotImplementedInReferenceAssemblyException. Preferences are kept in
// preferences.json in DeviceStore.Folder.
using System.Globalization;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Values are kept as text in one JSON file, read whole on every call and rewritten on every
    /// change, where Xamarin.Essentials uses the platform's settings store.
    /// </summary>
    public static class Preferences
    {
        const string File = "preferences.json";

        static string Read(string key)
        {
            lock (DeviceStore.Gate)
                return DeviceStore.Load(File).TryGetValue(key, out var v) ? v : null;
        }

        static void Write(string key, string value)
        {
            lock (DeviceStore.Gate)
            {
                var all = DeviceStore.Load(File);
                if (value == null) all.Remove(key); else all[key] = value;
                DeviceStore.Save(File, all);
            }
        }

        public static string Get(string key, string defaultValue) => Read(key) ?? defaultValue;
        public static bool Get(string key, bool defaultValue) => bool.TryParse(Read(key), out var v) ? v : defaultValue;
        public static int Get(string key, int defaultValue) =>
            int.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public static void Set(string key, string value) => Write(key, value);
        public static void Set(string key, bool value) => Write(key, value.ToString());
        public static void Set(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Clear()
        {
            lock (DeviceStore.Gate)
                DeviceStore.Save(File, new System.Collections.Generic.Dictionary<string, string>());
        }
    }
}
