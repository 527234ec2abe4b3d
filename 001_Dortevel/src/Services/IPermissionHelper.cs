/*
 * One async storage-permission request answered with a PermissionResponse.
 */
using System.Threading.Tasks;
using Dortevel.Model;

namespace Dortevel.Services
{
    public interface IPermissionHelper
    {
        Task<PermissionResponse> GetPermissionStorageAsync();
    }
}
