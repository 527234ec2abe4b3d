// Plain stand-in for the phone's Xamarin.Forms platform (on Android: Xamarin.Forms.Platform.Android,
// set up by Forms.Init): platform services on the UI loop, device info of a 1080x1920 phone at
// density 3, system styles, the animation ticker and the Application.Properties store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Dortevel.Host
{
    sealed class PlatformServices : IPlatformServices
    {
        readonly UiLoop loop;
        public PlatformServices(UiLoop loop) => this.loop = loop;

        public bool IsInvokeRequired => !loop.IsOnThread;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => loop.BeginInvoke(action);
        public Ticker CreateTicker() => new LoopTicker(loop);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => loop.StartTimer(interval, callback);
        public void OpenUriAction(Uri uri) => Phone.Log("browser opened " + uri);
        public void QuitApplication() => Phone.Log("application quit");
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// Xamarin.Forms measures the native view here; this stub gives every view 100 by 20, cut
        /// to the constraints, so a 50-wide constraint yields 50 by 20.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(Math.Min(100, widthConstraint), Math.Min(20, heightConstraint)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using var md5 = MD5.Create();
            var sb = new StringBuilder();
            foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(input))) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var client = new System.Net.Http.HttpClient();
            return await client.GetStreamAsync(uri);
        }

        /// <summary>
        /// On Android, Xamarin.Forms hands out an isolated storage file; this stub throws instead.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on this phone stand-in");
    }

    /// <summary>Animation ticker on the UI loop: each beat advances animations by a whole second, so they finish at once.</summary>
    sealed class LoopTicker : Ticker
    {
        readonly UiLoop loop;
        public LoopTicker(UiLoop loop) => this.loop = loop;
        protected override void EnableTimer() => loop.Beat = () => SendSignals(1000);
        protected override void DisableTimer() => loop.Beat = null;
    }

    sealed class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dict = new ResourceDictionary();
            foreach (var key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey,
                                        Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey, Device.Styles.CaptionStyleKey })
                dict[key] = new Style(typeof(Label));
            return dict;
        }
    }

    /// <summary>Application.Properties kept in properties.json in the device data folder.</summary>
    sealed class PropertiesStore : IDeserializer
    {
        static string PathName => Path.Combine(Xamarin.Essentials.DeviceStore.Folder, "properties.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> result = new Dictionary<string, object>();
            if (File.Exists(PathName))
            {
                var stored = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(File.ReadAllText(PathName));
                foreach (var kv in stored)
                    result[kv.Key] = Convert.ChangeType(kv.Value[1], Type.GetType(kv.Value[0]), System.Globalization.CultureInfo.InvariantCulture);
            }
            return Task.FromResult(result);
        }

        /// <summary>
        /// Unlike Xamarin.Forms, which writes the properties with a DataContractSerializer to
        /// isolated storage, this stub writes properties.json as name to [type full name, invariant
        /// text], so an int 5 becomes ["System.Int32","5"]. Null values are dropped, and
        /// Convert.ChangeType rebuilds each value when it is read back.
        /// </summary>
        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var stored = new Dictionary<string, string[]>();
            foreach (var kv in properties)
                if (kv.Value != null)
                    stored[kv.Key] = new[] { kv.Value.GetType().FullName, Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture) };
            Directory.CreateDirectory(Path.GetDirectoryName(PathName));
            File.WriteAllText(PathName, JsonConvert.SerializeObject(stored, Formatting.Indented));
            return Task.CompletedTask;
        }
    }
}
