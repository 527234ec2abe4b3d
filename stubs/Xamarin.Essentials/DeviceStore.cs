// Stands in for the device APIs of the Xamarin.Essentials package, whose netstandard build throws
// NotImplementedInReferenceAssemblyException. This file: where the "device" keeps its data
// and where it reports what a phone would show outside the app (composed mails).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    /// <summary>Not part of Xamarin.Essentials: the stand-in's settings for the Host and tests.</summary>
    public static class DeviceStore
    {
        static string folder;

        /// <summary>Data folder: set by the Host/tests, else env DORTEVEL_DATA_DIR, else LocalApplicationData/Dortevel.</summary>
        public static string Folder
        {
            get => folder ?? Environment.GetEnvironmentVariable("DORTEVEL_DATA_DIR")
                   ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dortevel");
            set => folder = value;
        }

        /// <summary>Where device events are reported (default: standard output).</summary>
        public static Action<string> Log = Console.WriteLine;

        internal static readonly object Gate = new object();

        internal static Dictionary<string, string> Load(string name)
        {
            var path = Path.Combine(Folder, name);
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                   ?? new Dictionary<string, string>();
        }

        internal static void Save(string name, Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, name), JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
