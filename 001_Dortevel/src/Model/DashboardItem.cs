using Xamarin.Forms;

namespace Dortevel.Model
{
    /// <summary>
    /// One tile of the dashboard (DashboardVariantItemTemplate). The tile opens the page named by
    /// its Title ("Abejas", "Catálogo", "Promociones", "Ubicación de Tiendas").
    /// </summary>
    public class DashboardItem
    {
        public string Title { get; set; }

        public string Icon { get; set; }

        public string BackgroundImage { get; set; }

        public Color BackgroundColor { get; set; }

        /// <summary>
        /// Count shown on the tile's badge; 0 hides it.
        /// </summary>
        public int Badge { get; set; }
    }
}
