/*
 * Device actions: calling a number and opening a link answer with a bool, email takes recipient
 * lists and a control to present from, and image download returns a string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dortevel.Services
{
    public interface IUserTools
    {
        bool CallPhoneNumber(string number);
        void SendEmail(List<string> to, List<string> cc, string subject, string body, object controlToPresent);
        bool OpenLink(string link);
        Task<string> DownloadImage(string url);
    }
}
