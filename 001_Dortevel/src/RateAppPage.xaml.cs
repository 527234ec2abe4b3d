/*
 * Shows an app-rating response in a popup without a navigation bar, binding it through a view
 * model.
 */
using Dortevel.Model;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RateAppPage : PopupPage
	{
		public RateAppPage(AppRateResponse response)
		{
			NavigationPage.SetHasNavigationBar(this, false);
			this.BindingContext = new RateAppViewModel(response);
			InitializeComponent();
		}

		/// <summary>
		/// Resetting the selection after each tap keeps no row highlighted.
		/// </summary>
		void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
		{
			(sender as ListView).SelectedItem = null;
		}
	}
}
