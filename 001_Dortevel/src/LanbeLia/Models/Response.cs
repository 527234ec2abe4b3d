/*
 * Carries a success flag beside typed success and error payloads.
 */
namespace LanbeLia.Models
{
    public class Response<T, TError>
    {
        public bool IsSuccess { get; set; }
        public T SuccessResponse { get; set; }
        public TError ErrorResponse { get; set; }
    }
}
