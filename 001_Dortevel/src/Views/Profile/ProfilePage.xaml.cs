/*
 * Profile page that binds to a ProfileViewModel and replaces the inherited toolbar items with one
 * "Guardar" button that runs the view model's save command. It shows a one-time-change warning
 * when the birth-date picker gains focus, and shows and copies the stored device token after
 * repeated taps.
 */
using System;
using Dortevel.Controls;
using Dortevel.Helpers;
using Dortevel.Interfaces;
using Dortevel.ViewModels.Profile;
using Dortevel.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Profile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfilePage : BasePage
	{
		int taped;
		public ProfilePage() : base(true)
		{
			InitializeComponent();

			BindingContext = new ProfileViewModel();

			ToolbarItems.RemoveAt(0);
			ToolbarItems.Clear();
			ToolbarItems.Add(new ToolbarItem("Guardar", string.Empty, async () => {
				(BindingContext as ProfileViewModel).OnSaveCommand.Execute(null);
			}));

			DatePicker.Focused += DatePicker_Focused;
		}

		async void DatePicker_ControlOpened()
		{
			await Application.Current.MainPage.DisplayAlert("Dortevel", "Solo puedes cambiar tu año de nacimiento una vez, asegúrate de colocar la fecha correcta.", "Ok");
		}

		async void DatePicker_Focused(object sender, FocusEventArgs e)
		{
			// The event is only acted on when focus is gained, so leaving the picker shows no
			// alert.
			if (e.IsFocused)
			{
				await Application.Current.MainPage.DisplayAlert("Dortevel", "Solo puedes cambiar tu año de nacimiento una vez, asegúrate de colocar la fecha correcta.", "Ok");
			}

		}

		async void Handle_Tapped(object sender, EventArgs e)
		{
			taped += 1;


			// The counter hits 12 on the twelfth tap, which passes this check and resets the count
			// to zero.
			if (taped > 11)
			{
				taped = 0;

				DependencyService.Get<IManagerAppVersion>().CopyText(AppSettings.GetProperty("DeviceToken"));
				await App.Current.MainPage.DisplayAlert("Token", AppSettings.GetProperty("DeviceToken"), "Ok");

			}
		}

		void Handle_Tapped_Tap(object sender, EventArgs e)
		{

		}
	}
}
