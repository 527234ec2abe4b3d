/*
 * Describes one main menu row for display, with defaults for the row color, text color, font size,
 * image width and badge count.
 */
using Xamarin.Forms;

namespace Dortevel.Model
{
    public class MainMenuCategory
    {

        public Color RowColor { get; set; } = Color.White;
        public int Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Read from the application resources each time an instance is created, so
        /// Application.Current must exist and hold BaseTextColor, or construction throws.
        /// </summary>
        public Color NameColor { get; set; } = ((Color)Application.Current.Resources["BaseTextColor"]);

        public Color BackgroundColor { get; set; }

        public string BackgroundImage { get; set; }

        public string Icon { get; set; }

        public double FontSize { get; set; } = 18;
        public double WidthImage { get; set; } = 33;
        public int Badge { get; set; } = 0;

        public bool IsButtonTextNoAvailable { get; set; } = false;
    }
}
