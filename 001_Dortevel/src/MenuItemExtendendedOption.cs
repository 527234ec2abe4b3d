namespace Dortevel
{
    /// <summary>
    /// Two menu entry styles; Normal is the zero default.
    /// </summary>
    public enum MenuItemExtendendedOption
    {
        Normal,
        Separator,
    }
}
