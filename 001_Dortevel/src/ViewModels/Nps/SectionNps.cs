/*
 * Five survey sections in order; Login is zero and the default value.
 */
namespace Dortevel.ViewModels.Nps
{
    public enum SectionNps
    {
        Login,
        Ticket,
        Start,
        Questions,
        Final
    }
}
