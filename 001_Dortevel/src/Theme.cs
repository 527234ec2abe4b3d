namespace Dortevel
{
    /// <summary>
    /// Four theme choices; Light is the zero default.
    /// </summary>
    public enum Theme
    {
        Light,
        Dark,
        Enterprise,
        Custom,
    }
}
