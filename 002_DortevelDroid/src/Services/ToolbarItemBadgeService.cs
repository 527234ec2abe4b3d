/*
 * Android implementation of the toolbar badge service; SetBadge is empty, so values and colours
 * passed to it have no effect on this platform.
 */
using Dortevel.Helpers;
using Dortevel.Interfaces;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Dortevel.Droid.Services.ToolbarItemBadgeService))]

namespace Dortevel.Droid.Services
{
    public class ToolbarItemBadgeService : IToolbarItemBadgeService
    {
        public void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor)
        {

        }
    }
}
