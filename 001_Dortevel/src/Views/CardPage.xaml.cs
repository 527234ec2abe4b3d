/*
 * Card tab page that stores itself as the selected tab in shared App state and exposes a heading
 * and a logout flag, both read from that state, to its XAML bindings.
 */
using Dortevel.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardPage : ContentPage
    {
        public CardPage()
        {
            App.TabSelected = Tabs.Card;
            InitializeComponent();
            // Setting the context to the page itself lets the XAML bind to Text and ShowLogout.
            BindingContext = this;
        }

        protected override void OnAppearing()
        {
            // The selected tab is stored app-wide, so it is set to Card again each time this page
            // appears.
            App.TabSelected = Tabs.Card;
            base.OnAppearing();
        }

        public string Text
        {
            get
            {
                switch (App.TabSelected)
                {
                    case Tabs.Card:
                        return "TARJETA";
                    case Tabs.Promotions:
                        return "PROMOCIONES";
                    case Tabs.Stores:
                        return "TIENDAS";
                    case Tabs.Profile:
                        return "PERFIL";
                    case Tabs.Settings:
                        return "CONFIGURACION";
                }
                // Any tab value not listed above gives an empty heading.
                return "";
            }
        }

        public bool ShowLogout => App.TabSelected == Tabs.Settings;

        private void Button_Clicked(object sender, System.EventArgs e)
        {
            App.LogOut();
        }
    }
}
