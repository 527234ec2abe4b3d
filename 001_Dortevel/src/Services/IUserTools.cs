using System.Threading.Tasks;

namespace Dortevel.Services
{
    public interface IUserTools
    {
        bool CallPhoneNumber(string number);
        bool OpenLink(string link);
        Task<string> DownloadImage(string url);
    }
}
