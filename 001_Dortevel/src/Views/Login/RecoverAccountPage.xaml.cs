/*
 * Builds a Xamarin.Forms page from its XAML and binds it to a recovery view model.
 */
using Dortevel.ViewModels.Login;
using Xamarin.Forms;

using Xamarin.Essentials;

namespace Dortevel.Views.Login
{
	public partial class RecoverAccountPage : ContentPage
	{
		public RecoverAccountPage()
		{
			InitializeComponent();
			// Each page gets its own view model instance, created in account-recovery mode.
			BindingContext = new RecoverPasswordViewModel(RecoverPageOption.RecoverAccountPages);
		}
	}
}
