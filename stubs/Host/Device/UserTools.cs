// Plain stand-in for the phone: dialer, browser and mail app (002: UserTools). The
// other apps are not here: what they would be asked to do is reported.
using System.Collections.Generic;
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

        public Task<string> DownloadImage(string url) => Task.FromResult<string>(null);
    }
}
