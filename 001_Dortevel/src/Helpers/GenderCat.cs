/*
 * Gender choices; None is 0, the value of an unset field.
 */
namespace Dortevel.Helpers
{
    public enum GenderCat
    {
        None,
        Female,
        Male,
        Otro
    }
}
