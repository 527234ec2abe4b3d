using System.Threading.Tasks;
using Dortevel.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(Dortevel.Services.PermissionManager))]

namespace Dortevel.Services
{
    /// <summary>
    /// Storage permission check that the product catalogue and the offer detail run on Android
    /// before sharing a picture. It answers at once from the current status; with request, a
    /// missing permission is asked for in the background, so a later check can pass.
    /// </summary>
    public class PermissionManager : IPermissionManager
    {
        public bool CheckPermissions(bool request)
        {
            var read = Permissions.CheckStatusAsync<Permissions.StorageRead>();
            var write = Permissions.CheckStatusAsync<Permissions.StorageWrite>();
            bool granted = read.IsCompleted && write.IsCompleted
                && read.Result == PermissionStatus.Granted
                && write.Result == PermissionStatus.Granted;

            if (!granted && request)
            {
                _ = RequestAsync();
            }
            return granted;
        }

        static async Task RequestAsync()
        {
            await Helper.CheckAndRequestPermissionAsync(new Permissions.StorageRead());
            await Helper.CheckAndRequestPermissionAsync(new Permissions.StorageWrite());
        }
    }
}
