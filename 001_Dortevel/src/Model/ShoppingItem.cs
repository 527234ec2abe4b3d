namespace Dortevel.Model
{
    /// <summary>
    /// One row of the purchase history screen, copied by MyShoppingViewModel from
    /// Dortevel.Services.Api.ShoppingModel: Descrption = descripcion, Descrption2 = origen,
    /// DateTime = fecha, Color = color_hex, Points = puntos. All stay the API's strings; Color is
    /// a hex text such as "#1D3665" that the page binds as the text colour.
    /// </summary>
    public class ShoppingItem
    {
        public string Descrption { get; set; }

        public string Descrption2 { get; set; }

        public string DateTime { get; set; }

        public string Color { get; set; }

        public string Points { get; set; }
    }
}
