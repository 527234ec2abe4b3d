namespace Dortevel.Enums
{
    /// <summary>
    /// Ordered levels from None up to Level4; None is zero.
    /// </summary>
    public enum MiDortevelLevel
    {
        None,
        Level1,
        Level2,
        Level3,
        Level4
    }
}
