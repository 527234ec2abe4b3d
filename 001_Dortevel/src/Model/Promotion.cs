using System.Collections.Generic;
using Xamarin.Forms;

namespace Dortevel.Model
{
    /// <summary>
    /// Promotion as the screens show it, built by PromotionsViewModel from the API's
    /// Dortevel.Model.Api.PromotionModel (Image = imagen, ImageDetails = imagenDetalle, ImageHome
    /// and ListImage = imagenHome, Name and ProductName = nombre). Images feeds the detail page's
    /// carousel. ItemPadding is set after the item is already in a bound list, so it raises
    /// PropertyChanged; the other values are set once, in the initializer.
    /// </summary>
    public class Promotion : LanbeLia.Models.BaseItem
    {
        private Thickness _itemPadding;

        public int Id { get; set; }

        public string Name { get; set; }

        public string ProductName { get; set; }

        public string Image { get; set; }

        public string ImageDetails { get; set; }

        public string ImageHome { get; set; }

        public string ListImage { get; set; }

        public List<string> Images { get; set; } = new List<string>();

        public string Promo { get; set; }

        public string PromoTexto { get; set; }

        public string Message { get; set; }

        public Thickness ItemPadding
        {
            get => _itemPadding;
            set => SetProperty(ref _itemPadding, value);
        }
    }
}
