/*
 * Two enums: sign-in methods, with EmailAndPassword first at zero, and two recovery page options.
 */
namespace Dortevel.ViewModels.Login
{
    public enum LoginAsType
    {
        EmailAndPassword,
        Facebook,
        Google,
        Apple,
        Firebase
    }

    public enum RecoverPageOption
    {
        ForgotPassword,
        RecoverAccountPages
    }
}
