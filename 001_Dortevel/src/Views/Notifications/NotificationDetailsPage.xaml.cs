namespace Dortevel.Views.Notifications {
    using System;
    using System.Linq;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class NotificationDetailsPage : Dortevel.Views.Base.BasePage {

        public NotificationDetailsPage(string id) : 
                base(true) {
            this.InitializeComponent();
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "Regresar");
            this.BindingContext = new Dortevel.ViewModels.Notifications.NotificationDetailsViewModel(id);
            this.ToolbarItems.Clear();
        }

        /// <summary>
        /// Returning false leaves the press unhandled, so the hardware back button keeps its
        /// default navigation.
        /// </summary>
        protected override bool OnBackButtonPressed() {
            return false;
        }

        protected override void OnAppearing()
        {
			base.OnAppearing();
			Dortevel.Helpers.AppSettings.SetBoleanProperty("NavigatetoPush", false);
			// The handler is added here and removed in OnDisappearing, so appearing again does not
			// attach it twice.
			outerScrollView.Scrolled += OnScroll;

			// On iOS hardware whose name contains "iPhone X", the handler is removed at once, so
			// the parallax never runs there.
			if (Xamarin.Forms.Device.RuntimePlatform == "iOS"
				&& DependencyService.Get<Dortevel.Interfaces.IManagerAppVersion>().HardwareMode().IndexOf("iPhone X") >= 0)
			{
				outerScrollView.Scrolled -= OnScroll;
			}
        }
        
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
			outerScrollView.Scrolled -= OnScroll;
        }

		public void OnScroll(object sender, ScrolledEventArgs e)
        {
            // Example: img 200 high, scroll view 600, grid 1000, ScrollY 100. Then maxScroll = 400
            // and parallaxScrollMax = -200. imageTranslation = 100 + 200 × 0.25 = 150,
            // TranslationY = 75, Opacity = 0.5 and Scale = 1 - 150/800 ≈ 0.81.
            var parallaxHeight = img.Height * 2;
            var maxScroll = layeringGrid.Height - outerScrollView.Height;
            var parallaxScrollMax = parallaxHeight - outerScrollView.Height;
            var imageTranslation =outerScrollView.ScrollY- parallaxScrollMax * (outerScrollView.ScrollY / (maxScroll));
            // The translation is kept between 0 and the image height before it is halved.
            if (imageTranslation < 0)
            {
                imageTranslation = 0;
            }
            else if (imageTranslation > img.Height)
            {
                imageTranslation = img.Height;
            }
            img.TranslationY = imageTranslation/2;
            img.Opacity = Math.Max(0, 1 - outerScrollView.ScrollY / img.Height);
			headers.Scale = 1 - imageTranslation / (parallaxHeight *2);
		}

        public void OnMore(object sender, EventArgs e)
        {
            MenuItem mi = ((MenuItem)sender);
        }

        public void OnDelete(object sender, EventArgs e)
        {
            MenuItem mi = ((MenuItem)sender);
        }

        public void OnItemTapped(object sender, EventArgs e)
        {
            var selectedNotification = ((Dortevel.Model.Message)((ListView)sender).SelectedItem);
        }
    }
}
