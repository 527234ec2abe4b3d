// Plain stand-in for the phone: dialer, browser, mail app and image download (002: UserTools). The
// other apps are not here: what they would be asked to do is reported.
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Dortevel.Services;

namespace Dortevel.Host
{
    sealed class UserTools : IUserTools
    {
        public bool CallPhoneNumber(string number)
        {
            Phone.Log("dialer opened with " + number);
            return true;
        }

        public bool OpenLink(string link)
        {
            Phone.Log("link opened " + link);
            return true;
        }

        public void SendEmail(List<string> to, List<string> cc, string subject, string body, object controlToPresent)
        {
            if (to == null) return;
            Phone.Log($"mail composed to {string.Join(", ", to)}: {subject} | {body}");
        }

        public async Task<string> DownloadImage(string url)
        {
            using var client = new HttpClient();
            var bytes = await client.GetByteArrayAsync(url);
            var path = Path.Combine(Xamarin.Essentials.DeviceStore.Folder, "image.jpg");
            Directory.CreateDirectory(Xamarin.Essentials.DeviceStore.Folder);
            File.WriteAllBytes(path, bytes);
            return path;
        }
    }
}
