/*
 * Shows one kind of ContentWeldevan content on a BasePage, bound to a ContentViewModel built from
 * that content. Only the GameRules content keeps its toolbar items. Other content clears them and
 * refreshes the icon notification badge from the stored app setting each time the page appears.
 */
using Dortevel.Controls;
using Dortevel.Enums;
using Dortevel.Helpers;
using Dortevel.ViewModels.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WeldevanContentPage : Base.BasePage
    {
        private ContentWeldevan _content;
        public WeldevanContentPage(ContentWeldevan content) : base(true)
        {
            InitializeComponent();
            BindingContext = new ContentViewModel(content);
            _content = content;

            if (content != ContentWeldevan.GameRules)
            {
                ToolbarItems.Clear();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false leaves back-button handling to the default behaviour, so the page
            // navigates back as usual.
            return false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (_content != ContentWeldevan.GameRules)
            {
                IconNotificationBadge(AppSettings.GetIntegerProperty("IconNotificationBadge"));
            }
        }
    }
}
