/*
 * Code-behind for a history page: builds the layout, binds a new view model, and passes a stored
 * badge count to the base page each time the page appears.
 */
using Dortevel.ViewModels.History;
using Dortevel.Views.Base;
using Xamarin.Forms;
using Dortevel.Helpers;

namespace Dortevel.Views.History
{
    public partial class HistoryPage : BasePage
    {
        public HistoryPage() : base(true)
        {
            InitializeComponent();
            BindingContext = new HistoryViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Read on every appearance, so a value changed while the page was hidden takes effect
            // when it returns.
            IconNotificationBadge(AppSettings.GetIntegerProperty("IconNotificationBadge"));

        }
    }
}
