/*
 * Button states for the left and right sides; None is zero in both.
 */
namespace Dortevel.Views.Login
{
    public enum LeftButtonTtype
    {
        None,
        Home,
        Back
    }
    public enum RightButtonTtype
    {
        None,
        Loading,
        Close
    }
}
