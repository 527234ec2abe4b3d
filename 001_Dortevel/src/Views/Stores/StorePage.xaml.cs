/*
 * Page listing stores: each constructor builds the XAML layout and binds a new StoresViewModel
 * given an empty string, and every appearance refreshes the icon badge from a stored integer
 * setting.
 */
using Xamarin.Forms;

using Dortevel.Views.Base;
using Dortevel.Helpers;
using Dortevel.ViewModels.Stores;

namespace Dortevel.Views.Stores
{
    public partial class StorePage : BasePage
    {
        /// <summary>
        /// A call with no arguments binds to this constructor rather than the optional-parameter
        /// one below.
        /// </summary>
        public StorePage()  : base(true)
        {
            InitializeComponent();
            BindingContext = new StoresViewModel("");
        }

        public StorePage(bool frommenu=true) : base(frommenu)
        {
            InitializeComponent();
            BindingContext = new StoresViewModel("");
        }

        protected override void OnAppearing()
		{
			base.OnAppearing();
            IconNotificationBadge(AppSettings.GetIntegerProperty("IconNotificationBadge"));
		}

    }
}
