namespace LanbeLia.Models
{
    /// <summary>
    /// Outcome of a sign-in through a platform provider. A response built from a user counts as
    /// successful only when the user is not null; one built from an error message is never
    /// successful. The properties are set only by the constructors.
    /// </summary>
    public class LoginResponse<T>
    {
        public LoginResponse(bool successfullLogin)
        {
            SuccessfullLogin = successfullLogin;
        }

        public LoginResponse(T userLoggedIn = default)
        {
            UserLoggedIn = userLoggedIn;
            SuccessfullLogin = userLoggedIn != null;
        }

        public LoginResponse(string errorMessage, int errorCode)
        {
            SuccessfullLogin = false;
            ErrorMessage = errorMessage;
            ErrorCode = errorCode;
        }

        public bool SuccessfullLogin { get; protected set; }

        public T UserLoggedIn { get; protected set; }

        public string ErrorMessage { get; protected set; }

        public int ErrorCode { get; protected set; }
    }
}
