/*
 * Enumerations of app tabs, membership tiers, game choices, a Facebook event name and Apple
 * sign-in credential states. No member has an explicit value, so each enum counts from 0: None is
 * the default of Tabs and Membership, and Memmbership1 is 1.
 */
namespace Dortevel.Model
{
    public enum Tabs
    {
        None,
        Home,
        Shopping,
        Promotions,
        Stores,
        MiDortevel,
        Card,
        Profile,
        Settings
    }

    /// <summary>
    /// Stored as an int in the preferences (AppMobileSettings.UserMembershipType).
    /// </summary>
    public enum Membership
    {
        None,
        Memmbership1,
        Memmbership2,
        Memmbership3,
        Memmbership4,
        Memmbership5
    }

    public enum GameOption
    {
        Flappybird,
        FlappyBird2,
        Tower,
        TowerGame,
        DorvafenBotella,
        Plane,
        Starship
    }

    public enum FacebookEventType
    {
        leveleasy
    }

    public enum AppleSignInCredentialState
    {
        Authorized,
        Revoked,
        NotFound,
        Unknown
    }
}
