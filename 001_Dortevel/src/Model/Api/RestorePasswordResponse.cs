namespace Dortevel.Model.Api
{
    /// <summary>
    /// Reply to POST /restablecerContrasena and to the signed-in password change
    /// (/api/updateContrasena). Callers only check IsSuccess, so nothing beyond the shared service
    /// response fields is read.
    /// </summary>
    public class RestorePasswordResponse : LanbeLia.Models.ServiceResponse
    {
    }
}
