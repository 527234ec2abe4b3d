/*
 * Two text kinds, Terms and Privacy; Terms is zero, so it is the default.
 */
namespace Dortevel.Views.Membership
{
    public enum ConfigTextType 
    { 
        Terms,
        Privacy
    }
}
