/*
 * Loads the page's compiled XAML, then binds it to a recovery view model created with the
 * forgot-password option.
 */
using Dortevel.ViewModels.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Login
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RecoverPasswordPage : ContentPage
	{
		public RecoverPasswordPage()
		{
			InitializeComponent();
			this.BindingContext = new RecoverPasswordViewModel(RecoverPageOption.ForgotPassword);
		}
	}
}
