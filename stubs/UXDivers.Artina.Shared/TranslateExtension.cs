// Stand-in for the NuGet package UXDivers.Artina.Shared (not served here): only the members the app uses.
using System;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UXDivers.Artina.Shared
{
    public enum TranslateExtensionMode
    {
        Value,
        Binding
    }

    /// <summary>
    /// {artina:Translate Key}: the app's localized string for Key, read from the app's generated
    /// AppResources class (its static ResourceManager, found among the loaded assemblies), in the
    /// current UI culture. A key that is not found gives the key itself. Both modes give the string
    /// once; the language is not changed while the app runs.
    /// </summary>
    [ContentProperty(nameof(Key))]
    public class TranslateExtension : IMarkupExtension<string>
    {
        static ResourceManager resources;

        public string Key { get; set; }
        public TranslateExtensionMode Mode { get; set; }

        /// <summary>Where the strings come from; found on first use when not set.</summary>
        public static ResourceManager ResourceManager
        {
            get => resources ?? (resources = FindAppResources());
            set => resources = value;
        }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            if (string.IsNullOrEmpty(Key)) return string.Empty;
            string text = null;
            try { text = ResourceManager?.GetString(Key); } catch (MissingManifestResourceException) { }
            return text ?? Key;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        static ResourceManager FindAppResources()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types.Where(t => t.Name == "AppResources"))
                {
                    var property = type.GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                    if (property?.GetValue(null) is ResourceManager manager) return manager;
                }
            }
            return null;
        }
    }
}
