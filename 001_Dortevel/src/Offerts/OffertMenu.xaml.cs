/*
 * A tabbed page whose content comes only from its XAML, loaded by InitializeComponent.
 */
using Xamarin.Forms;

namespace Dortevel.Offerts
{
	public partial class OffertMenu : TabbedPage
	{
		public OffertMenu()
		{
			InitializeComponent();
        }
	}
}
