// Plain stand-in for the phone: what MainActivity does before LoadApplication(new App()) — the
// Android services the app reaches through DependencyService, the network, and the app itself.
using System;
using Xamarin.Forms;

namespace Dortevel.Host
{
    public sealed partial class Phone
    {
        /// <summary>The server stand-in this phone started in-process (null when DORTEVEL_SERVER_URL/serverUrl named one).</summary>
        public Dortevel.Server.RunningServer Server { get; private set; }

        /// <summary>
        /// Starts Dortevel.App on this phone. dataDir: the device's data folder (default
        /// DORTEVEL_DATA_DIR or LocalApplicationData/Dortevel). serverUrl: the backends' stand-in; when
        /// null, stubs/Server is started in-process on a free port (see Phone.Server).
        /// </summary>
        public static Phone Start(string dataDir = null, string serverUrl = null)
        {
            Dortevel.Server.RunningServer server = null;
            if (string.IsNullOrEmpty(serverUrl))
            {
                server = Dortevel.Server.ServerApp.Start("http://127.0.0.1:0");
                serverUrl = server.Address.ToString();
            }
            Network.Server = new Uri(serverUrl);
            try
            {
                var phone = Start(() => new Dortevel.App(), dataDir, Devices.Register);
                phone.Server = server;
                phone.OnDispose = () => server?.Dispose();
                return phone;
            }
            catch
            {
                server?.Dispose();
                throw;
            }
        }
    }
}
