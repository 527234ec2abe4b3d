/*
 * Four content kinds: terms, policy, game rules and business rules.
 */
namespace Dortevel.Enums
{
    public enum ContentWeldevan
    {
        Terms,
        Policy,
        GameRules,
        BusinessRules
    }
}
