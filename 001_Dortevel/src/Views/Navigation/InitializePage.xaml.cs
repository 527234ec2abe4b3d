/*
 * Builds a start page without a navigation bar, whose view model gets the navigation target, Login
 * by default.
 */
using Dortevel.ViewModels.Navigation;
using Xamarin.Forms;

namespace Dortevel.Views.Navigation {
	public partial class InitializePage : Base.BasePage {
		public InitializePage(PageNavigation Navigation = PageNavigation.Login) : base(true){
			InitializeComponent ();
            NavigationPage.SetHasNavigationBar(this, false);
			BindingContext = new InitializeViewModel(Navigation);
		}
		protected override void OnAppearing() {
			//Activa el indicador de carga
			base.OnAppearing();
			Indicator.Start();
		}
		protected override void OnDisappearing() {
			//Desactiva el indicador de carga
			base.OnDisappearing();
			// Stopping here pairs with the start in OnAppearing, so the indicator runs only while
			// the page is visible.
			Indicator.Stop();
		}
	}
}
