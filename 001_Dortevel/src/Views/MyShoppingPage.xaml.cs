/*
 * Shopping page that flags the shopping tab while it is built, then clears that flag each time it
 * appears, forwards the appearance to its view model and logs an event.
 */
using Dortevel.Effects;
using Dortevel.Model;
using Dortevel.Services;
using Dortevel.ViewModels;
using Dortevel.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyShoppingPage : ContentPage
    {
        public MyShoppingPage()
        {
            App.TabSelected = Tabs.Shopping;

            InitializeComponent();
            BindingContext = new MyShoppingViewModel();
        }



        protected override void OnAppearing()
        {
            App.TabSelected = Tabs.None;
            base.OnAppearing();
            (BindingContext as BaseViewModel)?.OnAppearing();
            FacebookManager.Instance.LogEvent("Pantalla-MisCompras");
        }
    }
}
