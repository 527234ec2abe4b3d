/*
 * Shows the main menu: it binds a new MainMenuViewModel, hides the back button and reports screen
 * enter and exit events to FirebaseService only when the view model has a page name. A tapped list
 * item is deselected at once. MenuTemplateSelector picks the poll template for categories flagged
 * IsButtonTextNoAvailable and the normal template otherwise.
 */
using Dortevel.Model;
using Dortevel.Services;
using Dortevel.ViewModels.Navigation;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Navigation
{
	public partial class MainMenuPage : ContentPage
	{
		public MainMenuPage()
		{
			InitializeComponent();

            BindingContext = new MainMenuViewModel();

            NavigationPage.SetHasBackButton(this, false);
        }

        protected override void OnAppearing()
        {
            // The title is cleared every time the page appears.
            Title = string.Empty;

            // A null or empty PageName skips all screen logging.
            if (!string.IsNullOrEmpty((BindingContext as MainMenuViewModel).PageName))
            {
                FirebaseService.SetLogData("screen_id", GetType().Name);
                FirebaseService.LogEvent(eventName: FirebaseService.EventName.screen_enter);
                FirebaseService.SetCurrentScreen((BindingContext as MainMenuViewModel).PageName);
            }
        }

        protected override void OnDisappearing()
        {
            if (!string.IsNullOrEmpty((BindingContext as MainMenuViewModel).PageName))
            {
                FirebaseService.SetLogData("screen_id", GetType().Name);
                // Unlike OnAppearing, exit logs only the event and does not set the current
                // screen.
                FirebaseService.LogEvent(eventName: FirebaseService.EventName.screen_exit);
            }
        }

        /// <summary>
        /// Clearing SelectedItem removes the selection highlight after each tap.
        /// </summary>
        void HandleItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }
    }

    public class MenuTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NormalMenuTemplate { get; set; }
        public DataTemplate PollMenuTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Null items and items that are not MainMenuCategory fall through to the normal
            // template.
            var template = NormalMenuTemplate;
            var menu = item as MainMenuCategory;

            if(menu != null)
            {
                if(menu.IsButtonTextNoAvailable)
                {
                    template = PollMenuTemplate;
                }
            }

            return template;
        }
    }
}
