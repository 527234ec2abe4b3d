/*
 * Shows a badge with the given text and colours on a page's toolbar item.
 */
using Xamarin.Forms;

namespace Dortevel.Interfaces
{
    public interface IToolbarItemBadgeService
    {
        void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor);
    }
}
