/*
 * Five navigation targets; Login is zero, so an unset value means Login.
 */
namespace Dortevel.ViewModels.Navigation
{
    public enum PageNavigation
    {
        Login, 
        Register, 
        Reset, 
        Home,
        Invite
    }
}
