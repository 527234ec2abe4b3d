/*
 * Async sharing of a URL or a file path, each answered by a bool.
 */
using System.Threading.Tasks;

namespace Dortevel.Services
{
    public interface IShare
    {
        Task<bool> ShowUrl(string title, string message, string url);
        Task<bool> Show(string title, string message, string filepath);
    }
}
