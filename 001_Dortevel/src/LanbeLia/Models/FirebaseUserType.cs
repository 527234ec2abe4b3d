/*
 * Lists sign-in providers; EmailAndPassword is zero, so an unset field reads as that provider.
 */
namespace LanbeLia.Models 
{
    public enum FirebaseUserType
    {
        EmailAndPassword,
        EmailLink,
        PhoneNumber,
        Google,
        Facebook,
        Twitter,
        Microsoft,
        LinkedIn,
        Apple,
        Firebase
    }
}
