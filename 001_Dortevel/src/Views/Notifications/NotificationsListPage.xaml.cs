/*
 * Shows notification messages from a NotificationsViewModel and resets the stored notification
 * badge count to zero when the page is built. Selecting a message that has a long description
 * opens a NotificationDetailsPage for its Id, while other messages stay on the list.
 */
using System;

using Xamarin.Forms;

using Dortevel.ViewModels;
using Dortevel.Model;
using Dortevel.Views.Base;
using Dortevel.ViewModels.Notifications;
using Dortevel.Helpers;

namespace Dortevel.Views.Notifications
{
    public partial class NotificationsListPage : BasePage
    {
        public NotificationsListPage(bool frommenu = true) : base(frommenu)
        {
			InitializeComponent();

			BindingContext = new NotificationsViewModel();

            // This runs in the constructor, so the badge resets once per page instance, not on
            // each appearance.
            AppSettings.SetIntegerProperty("IconNotificationBadge", 0);
            this.ToolbarItems.Clear();
		}

        public async void OnMore(object sender, EventArgs e)
        {
            var menuItem = ((MenuItem)sender);
        }

        public async void OnDelete(object sender, EventArgs e)
        {
            var menuItem = ((MenuItem)sender);
        }

        public async void OnItemTapped(object sender, EventArgs e)
        {
            var list = (ListView)sender;           
            var name = ((Message)list.SelectedItem).From.Name;
        }

        private async void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var list = (ListView)sender;
                var item = list.SelectedItem;
                // Setting the selection to null in OnAppearing raises this event again with no
                // item, and the handler returns here.
                if (item == null)
                    return;

                var currentItem = (Message)item;
                // A message without long text has nothing extra to show, so it opens no detail
                // page.
                if(String.IsNullOrEmpty(currentItem.DescriptionLong))
                    return;

                var itemPage = new NotificationDetailsPage(currentItem.Id);
                await Navigation.PushAsync(itemPage);
            }
            catch
            {
                //no need to handle exception, but don't force crash.
            }
        }

        /// <summary>
        /// Refreshing ends at once, so this handler only stops the spinner and does not reload the
        /// list.
        /// </summary>
        public void OnRefreshing(object sender, EventArgs e)
        {
            (sender as ListView).EndRefresh();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Back from a detail page clears the selection, so the same row opens again; the tap
            // handlers still read it while the row is tapped.
            list.SelectedItem = null;
        }
	}
}
