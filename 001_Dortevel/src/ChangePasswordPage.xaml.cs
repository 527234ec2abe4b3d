/*
 * Sets up the password-change screen with a new view model and refreshes the notification badge
 * from saved settings each time it appears.
 */
using UXDivers.Artina.Shared;

using Xamarin.Forms;

namespace Dortevel
{
	public partial class ChangePasswordPage : Views.Base.BasePage
	{
		public ChangePasswordPage( ) : base( true )
		{
			InitializeComponent( );

			BindingContext = new ViewModels.Profile.ChangePasswordViewModel( );
		}

		protected override bool OnBackButtonPressed( )
		{
			// Returning false lets Xamarin.Forms carry out its default back navigation rather than
			// cancelling it.
			return false;
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IconNotificationBadge(Dortevel.Helpers.AppSettings.GetIntegerProperty("IconNotificationBadge"));
        }
    }
}
