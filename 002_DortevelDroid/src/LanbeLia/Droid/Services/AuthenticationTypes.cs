/*
 * Names the ways a user can register, sign in or be sent an email sign-in link.
 */
namespace LanbeLia.Droid.Services
{
    public enum AuthenticationTypes
    {
        Register,
        EmailPassword,
        EmailLink,
        SendEmailLink,
        Google,
        Facebook,
        Twitter,
        LinkedIn,
        Microsoft,
        PhoneNumber,
        DynamicLinkForLogin
    }
}
