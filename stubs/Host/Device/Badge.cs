// Plain stand-in for the phone: toolbar item badges (002: ToolbarItemBadgeService draws them); the
// screen shows them next to the toolbar item.
using Xamarin.Forms;
using Dortevel.Interfaces;

namespace Dortevel.Host
{
    sealed class BadgeService : IToolbarItemBadgeService
    {
        public void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor)
            => Screen.Badges.AddOrUpdate(item, value);
    }
}
