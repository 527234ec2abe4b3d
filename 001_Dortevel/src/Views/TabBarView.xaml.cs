/*
 * Code-behind for a compiled XAML content view that loads its layout and binds it to a tab bar
 * view model.
 */
using Dortevel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabBarView : ContentView {
        public TabBarView() {
            InitializeComponent();
            // Each view instance creates and owns its own view model.
            BindingContext = new TabBarViewModel();
        }
    }
}
