// Stands in for the device APIs of the Xamarin.Essentials package, whose netstandard build throws
// NotImplementedInReferenceAssemblyException. Values are kept in securestorage.json in
// DeviceStore.Folder (plain: this is a test device, not a keystore).
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        const string File = "securestorage.json";

        public static Task<string> GetAsync(string key)
        {
            lock (DeviceStore.Gate)
                return Task.FromResult(DeviceStore.Load(File).TryGetValue(key, out var v) ? v : null);
        }

        public static Task SetAsync(string key, string value)
        {
            lock (DeviceStore.Gate)
            {
                var all = DeviceStore.Load(File);
                if (value == null) all.Remove(key); else all[key] = value;
                DeviceStore.Save(File, all);
            }
            return Task.CompletedTask;
        }

        public static void RemoveAll()
        {
            lock (DeviceStore.Gate)
                DeviceStore.Save(File, new Dictionary<string, string>());
        }
    }
}
