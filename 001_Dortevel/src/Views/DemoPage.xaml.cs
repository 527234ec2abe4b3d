/*
 * A page that binds to itself and shows a Spanish title and a logout button chosen from the app's
 * currently selected tab; the button logs the user out through App.
 */
using System;
using Dortevel.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class DemoPage : ContentPage
  {
    public DemoPage()
    {
      InitializeComponent();
      // Binding to itself lets the XAML read Text and ShowLogout.
      BindingContext = this;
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

        // Any tab value not matched above gets an empty title.
        return "";
      }
    }

    public bool ShowLogout
    {
      get
      {
        // True only on the Settings tab.
        return App.TabSelected == Tabs.Settings;
      }
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
      App.LogOut();
    }
  }
}
