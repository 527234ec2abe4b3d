/*
 * Xamarin.Forms content page whose controls come from its XAML markup.
 */
using Xamarin.Forms;

namespace Dortevel.Views.Walkthrough
{
    public partial class Walkthrough1Page : ContentPage
    {
        public Walkthrough1Page()
        {
            // Builds the XAML-defined controls; must run before they are used.
            InitializeComponent();
        }
    }
}
