/*
 * Wraps LoginResponse<FirebaseUser> behind private constructors, so outside code builds results
 * only through the static factories: from a user, from a bare success flag, or from an error
 * message. CreateResponse(string) and ErrorResponse produce the same error result, passing 0 as
 * the second base argument.
 */
using LanbeLia.Models;

namespace LanbeLia.Models
{
    public class FirebaseLoginResponse : LoginResponse<FirebaseUser>
    {
        FirebaseLoginResponse(bool successfulllogin) : base(successfulllogin) { }
        FirebaseLoginResponse(FirebaseUser userLogged = null) : base(userLogged) { }
        FirebaseLoginResponse(string errorMessage) : base(errorMessage, 0) { }

        public static FirebaseLoginResponse CreateResponse(FirebaseUser userLogedIn)
        {
            return new FirebaseLoginResponse(userLogedIn);
        }

        public static FirebaseLoginResponse SuccessResponse()
        {
            return new FirebaseLoginResponse(true);
        }

        public static FirebaseLoginResponse CreateResponse(string errorMessage)
        {
            return new FirebaseLoginResponse(errorMessage);
        }

        public static FirebaseLoginResponse ErrorResponse(string errorMessage)
        {
            return new FirebaseLoginResponse(errorMessage);
        }
    }
}
