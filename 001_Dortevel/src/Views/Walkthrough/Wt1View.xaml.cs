/*
 * Xamarin.Forms content view whose layout comes entirely from its XAML markup.
 */
using Xamarin.Forms;

namespace Dortevel.Views.Walkthrough
{
    public partial class Wt1View : ContentView
    {
        public Wt1View()
        {
            InitializeComponent();
        }
    }
}
