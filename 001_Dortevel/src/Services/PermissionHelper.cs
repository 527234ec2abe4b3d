/*
 * Checks storage read and write permission and returns a PermissionResponse with a flag and an
 * error message. Both statuses come from Helper.CheckAndRequestPermissionAsync and are evaluated
 * together, so one denial fails the whole check. Exceptions are turned into a failure response
 * instead of being thrown.
 */
using System;
using System.Threading.Tasks;
using Dortevel.Helpers;
using Dortevel.Model;
using Xamarin.Essentials;

namespace Dortevel.Services
{

    public class PermissionHelper : IPermissionHelper
    {

        public async Task<PermissionResponse> GetPermissionStorageAsync()
        {
            try
            {              
                // Read is checked before write, and the write check still runs even when read has
                // already been denied.
                var statusStorageRead = await Helper.CheckAndRequestPermissionAsync<Permissions.StorageRead>(new Permissions.StorageRead());
                var statusStorageWrite = await Helper.CheckAndRequestPermissionAsync<Permissions.StorageWrite>(new Permissions.StorageWrite());
                // Denied on either permission wins over Granted on the other; for example, read
                // Granted with write Denied returns a failure.
                if (statusStorageRead == PermissionStatus.Denied || statusStorageWrite == PermissionStatus.Denied)
                {
                    return new PermissionResponse()
                    {
                        HasPermission = false,
                        ErrorMessage = "Required Storage Permission Denied. Please check your device settings."
                    };
                }
                else if (statusStorageRead == PermissionStatus.Granted && statusStorageWrite == PermissionStatus.Granted)
                {
                    // Success requires both to be Granted; ErrorMessage is an empty string, not
                    // null.
                    return new PermissionResponse()
                    {
                        HasPermission = true,
                        ErrorMessage = string.Empty
                    };
                }
            }
            catch (Exception ex)
            {
                // The exception message is appended to the text so the caller can show or log the
                // cause.
                return new PermissionResponse()
                {
                    HasPermission = false,
                    ErrorMessage = "Error occurried. Exception message: " + ex.Message
                };
            }

            // Reached for mixed non-denied outcomes, for example read Granted with write
            // Restricted or Unknown, so callers must handle a null response.
            return null;
        }

    }
}
