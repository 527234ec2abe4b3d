/*
 * Three async calls, each answered with a LocationResponse: current location or permission
 * requests.
 */
using System.Threading.Tasks;
using Dortevel.Model;

namespace Dortevel.Services
{
    public interface ILocationHelper
    {
        Task<LocationResponse> GetCurrentLocationAsync();
        Task<LocationResponse> GetPermissionLocationAlwaysAsync();
        Task<LocationResponse> GetPermissionLocationAsync();
    }
}
