namespace Dortevel
{
    /// <summary>
    /// Flyout entry kinds: header, separator, item and sub-item.
    /// </summary>
    public enum FlyoutItemExtendendedOption
    {
        Header,
        Separator,
        Item,
        SubItem,
    }
}
