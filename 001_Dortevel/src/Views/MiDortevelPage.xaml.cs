/*
 * Marks the MiDortevel tab as selected, binds a new view model, and scrolls to the bottom element
 * whenever that view model raises ScrollToEnd.
 */
using Dortevel.ViewModels;
using Dortevel.Views.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Dortevel.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MiDortevelPage : ContentPage
	{
		public MiDortevelPage()
		{
			App.TabSelected = Model.Tabs.MiDortevel;
			InitializeComponent();
			BindingContext = new MiDortevelViewModel();
			(BindingContext as MiDortevelViewModel).ScrollToEnd += ScrollToEnd;
		}

		protected override void OnAppearing()
		{
			// Repeated here because the constructor runs once, while the page can reappear many
			// times.
			App.TabSelected = Model.Tabs.MiDortevel;
			base.OnAppearing();
			(BindingContext as MiDortevelViewModel).OnAppearing();
			Services.FacebookManager.Instance.LogEvent("Pantalla-MiDortevel");
		}

		void ScrollToEnd()
		{
			scroll.ScrollToAsync(bottomElement, ScrollToPosition.MakeVisible, true);
		}
	}
}
