/*
 * A detail page for a Post: it builds a view model from the post, refreshes a notification badge
 * each time it appears, and moves a header image and header block as the outer scroll view
 * scrolls. OnScroll uses the XAML-defined img, layeringGrid, outerScrollView and headers, so it
 * relies on InitializeComponent having run.
 */
using System;
using Dortevel.Controls;
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.ViewModels.Offerts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dortevel.Views.Base;

namespace Dortevel.Views.Offerts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OffertDetailPage : BasePage
    {
        public OffertDetailPage(Post offert) : base(true)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "Regresar");
            BindingContext = new OffertDetailViewModel(offert);
        }

        protected override bool OnBackButtonPressed()
        {
            // Allows user to use phisical back button on Android
            return false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The badge count is reread from settings on every appearance, so a count changed
            // while the page was hidden shows up on return.
            IconNotificationBadge(AppSettings.GetIntegerProperty("IconNotificationBadge"));
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        public void OnScroll(object sender, ScrolledEventArgs e)
        {
            var height = img.Height * 2;

            var scrollHeight = layeringGrid.Height - outerScrollView.Height;
            var scrollHeaderHeight = height - outerScrollView.Height;

            // Example: img 100 high, grid 1000, scroll view 500, ScrollY 50 gives 50 - (-300 ×
            // 0.1) = 80, so the image moves 40, opacity becomes 0.5 and scale 0.8.
            var translationY = outerScrollView.ScrollY - scrollHeaderHeight * (outerScrollView.ScrollY / scrollHeight);

            if (translationY < 0)
                translationY = 0;
            else if (img.TranslationY > (img.Height))
                translationY = img.Height;

            img.TranslationY = translationY / 2;

            // Opacity reaches zero after one image height of scrolling, and Math.Max keeps it from
            // going negative.
            img.Opacity = Math.Max(0, (1.0 - outerScrollView.ScrollY / img.Height));
            headers.Scale = 1 - (translationY / (height * 2));
        }   
        
        public void OnMore(object sender, EventArgs e)
        {
            var item = ((MenuItem)sender);
        }

        public void OnDelete(object sender, EventArgs e)
        {
            var item = ((MenuItem)sender);
        }

        public void OnItemTapped(object sender, EventArgs e)
        {
            var item = (Message)((ListView)sender).SelectedItem;
        }

        public void OnPrimaryActionButtonClicked(object sender, EventArgs e)
        {
           
        }
    }
}
