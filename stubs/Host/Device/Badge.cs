// Plain stand-in for the phone: toolbar item badges (002: NavigationPageRenderer draws a count above
// zero, else the plain icon); the screen shows them next to the toolbar item.
using Xamarin.Forms;
using Dortevel.Interfaces;

namespace Dortevel.Host
{
    sealed class BadgeService : IToolbarItemBadgeService
    {
        public void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor)
            => Screen.Badges.AddOrUpdate(item, int.TryParse(value, out var count) && count > 0 ? value : null);
    }
}
