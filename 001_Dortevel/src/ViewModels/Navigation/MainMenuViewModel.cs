using System.Collections.Generic;
using Dortevel.Model;
using Dortevel.ViewModels.Base;
using Dortevel.Views.Games;
using Dortevel.Views.History;
using Dortevel.Views.MyBees;
using Dortevel.Views.Offerts;
using Dortevel.Views.Products;
using Xamarin.Forms;
using static Dortevel.Helpers.NavigationPageHelper;

namespace Dortevel.ViewModels.Navigation
{
    /// <summary>
    /// Backs MainMenuPage, the side menu of the older MasterDetail home (HomeMasterPage). Picking
    /// a row puts that page in the Detail (NavigationPageHelper.NavigatePage); the "Retos" row
    /// (drawn with the poll template) opens the current poll as a popup.
    /// </summary>
    public class MainMenuViewModel : BaseViewModel
    {
        const int RetosId = 6;

        MainMenuCategory _selectedItem;

        public MainMenuViewModel()
        {
            PageName = "Menu Principal";
            Menus = new List<MainMenuCategory>
            {
                Row(1, "Inicio", "hamburguer_iconMenu", "#FEC561"),
                Row(2, "Mis Abejas", "meliponasiconMenu.png", "#0F71A4"),
                Row(3, "Catálogo", "catalogoiconMenu.png", "#F6ADB9"),
                Row(4, "Historial", "historialiconMenu.png", "#5CB948"),
                Row(5, "Juegos", "juegosiconMenu.png", "#EE7F31"),
                new MainMenuCategory
                {
                    Id = RetosId,
                    Name = "Retos",
                    BackgroundImage = "retosiconMenu.png",
                    BackgroundColor = Color.FromHex("#1D3665"),
                    IsButtonTextNoAvailable = true
                }
            };
        }

        public List<MainMenuCategory> Menus { get; }

        /// <summary>
        /// The page clears the selection after each tap (null does nothing), so the same row can
        /// be picked again.
        /// </summary>
        public MainMenuCategory SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (SetProperty(ref _selectedItem, value) && value != null)
                {
                    Open(value);
                }
            }
        }

        static MainMenuCategory Row(int id, string name, string image, string color)
        {
            return new MainMenuCategory
            {
                Id = id,
                Name = name,
                BackgroundImage = image,
                BackgroundColor = Color.FromHex(color)
            };
        }

        static void Open(MainMenuCategory item)
        {
            switch (item.Id)
            {
                case 1:
                    NavigatePage(typeof(OffertPage));
                    break;
                case 2:
                    NavigatePage(typeof(MyBeesPage));
                    break;
                case 3:
                    NavigatePage(typeof(ProductsPage));
                    break;
                case 4:
                    NavigatePage(typeof(HistoryPage));
                    break;
                case 5:
                    NavigatePage(typeof(GameSelectorPage));
                    break;
                case RetosId:
                    CloseMenu();
                    App.LoadPoll();
                    break;
            }
        }
    }
}
