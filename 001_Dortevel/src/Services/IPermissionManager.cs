/*
 * One synchronous permission check; the flag says whether to request missing ones.
 */
namespace Dortevel.Services
{
    public interface IPermissionManager
    {
        bool CheckPermissions(bool request);
    }
}
