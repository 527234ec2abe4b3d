namespace Dortevel.Model.Api
{
    /// <summary>
    /// Reply to POST /recuperarContrasena. Callers only check IsSuccess, so nothing beyond the
    /// shared service response fields is read.
    /// </summary>
    public class RecoverPasswordResponse : LanbeLia.Models.ServiceResponse
    {
    }
}
