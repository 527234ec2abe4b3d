using Xamarin.Forms;

namespace Dortevel.Controls
{
    /// <summary>
    /// The navigation page that NavigationPageHelper looks for on the modal stack and builds
    /// around each menu detail page.
    /// </summary>
    public class ExtendedNavigationPage : NavigationPage
    {
        public ExtendedNavigationPage()
        {
        }

        public ExtendedNavigationPage(Page root) : base(root)
        {
        }
    }
}
