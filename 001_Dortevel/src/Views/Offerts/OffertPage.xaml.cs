/*
 * Shows a list of offers backed by an OffertViewModel, which each constructor sets as the binding
 * context and subscribes to. The page watches the view model's IsBusy to start and stop the
 * activity indicator. When a post that has a detail image is selected, it opens a detail page.
 * Each time it appears, it clears the selection and refreshes the notification badge from stored
 * settings.
 */
using Dortevel.Helpers;
using Dortevel.Interfaces;
using Dortevel.Model;
using Dortevel.ViewModels.Offerts;
using Dortevel.Views.Base;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Offerts
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OffertPage : BasePage
	{
		public OffertPage() : base(true)
		{
			InitializeComponent();
			BindingContext = new OffertViewModel();
			(this.BindingContext as OffertViewModel).PropertyChanged += Handle_PropertyChanged;
		}

		public OffertPage(bool frommenu = true) : base(frommenu)
		{
			InitializeComponent();
			BindingContext = new OffertViewModel();
			(this.BindingContext as OffertViewModel).PropertyChanged += Handle_PropertyChanged;
		}
		public OffertPage(bool frommenu = true, bool loadAppOferts = true) : base(frommenu)
		{
			InitializeComponent();
			// Unlike the other constructors, this passes true to the view model; a call with one
			// argument resolves to the previous constructor.
			BindingContext = new OffertViewModel(true);
			(this.BindingContext as OffertViewModel).PropertyChanged += Handle_PropertyChanged;
		}

		protected override bool OnBackButtonPressed()
		{
			DependencyService.Get<IManagerAppVersion>().CloseApplication();
			// Returning true marks the back press as handled, so default back navigation does not
			// run.
			return true;
		}

		void Handle_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsBusy")
			{
				if ((this.BindingContext as OffertViewModel).IsBusy)
				{
					Indicator.Start();
				}
				else
				{
					Indicator.Stop();
				}
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

		async void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			var post = ((ListView)sender).SelectedItem;

			// Null arrives when OnAppearing clears the selection.
			if (post == null)
				return;
			Post postElement = (Post)post;
			if (postElement.IsOffertStoredSelected == true)
			{
				return;
			}

			if (postElement.DetaildImage == null)
				return;

			OffertDetailPage offertDetailPage = new OffertDetailPage(postElement);
			
			await Navigation.PushAsync(offertDetailPage);
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// Clearing the selection lets the same post be tapped again after returning from its
			// detail page.
			list.SelectedItem = null;
			IconNotificationBadge(AppSettings.GetIntegerProperty("IconNotificationBadge"));
		}
	}
}
