/*
 * Shows a product list bound to a new ProductsViewModel; tapping a row has the view model show a
 * popup for that product, then clears the selection. Each time the page appears it resets the
 * header and empty-list texts and refreshes the badge count.
 */
using System;

using Xamarin.Forms;

using Dortevel.ViewModels;
using Dortevel.ViewModels.Products;
using Dortevel.ViewModels.Base;

using Dortevel.Model;
using Dortevel.Helpers;
using Dortevel.Views.Base;


namespace Dortevel.Views.Products
{    
    public partial class ProductsPage : BasePage
    {       
        
        public ProductsPage() : base(true)
        {
            InitializeComponent();

            BindingContext = new ProductsViewModel();
        }

        /// <summary>
        /// Does the same as the parameterless constructor but lets the caller choose the value
        /// passed to BasePage.
        /// </summary>
        public ProductsPage(bool frommenu = true) : base(frommenu)
        {
            InitializeComponent();

            BindingContext = new ProductsViewModel();
        }

        public void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises this event again with a null item, and
            // this return ends that second call.
            if (e.SelectedItem == null)
            {   
                return;
            }

            (BindingContext as ProductsViewModel).ShowPopUp(e.SelectedItem as Product);

            (sender as ListView).SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            this.starSubtitle.Text = "FRUTAVIDA" + Environment.NewLine + "ES BIEN-ESTAR";

            NoDataLabel.Text = "No hay productos disponibles por el momento." + Environment.NewLine +"(Jala para Actualizar)";

            // The badge count is read from the stored integer setting each time the page appears.
            IconNotificationBadge(AppSettings.GetIntegerProperty("IconNotificationBadge"));
        }
    }
}
