/*
 * Xamarin.Forms content view whose constructor builds the layout declared in its XAML markup.
 */
namespace Dortevel.Views.Walkthrough {
    using Xamarin.Forms;

    public partial class Wt3View : ContentView {
        public Wt3View() {
            this.InitializeComponent();
        }
    }
}
