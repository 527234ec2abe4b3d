/*
 * Defines a Xamarin.Forms content view whose children come from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Walkthrough
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Wt2View : ContentView
    {
        public Wt2View()
        {
            // Named XAML elements stay unset until this call builds them.
            InitializeComponent ();
        }
    }
}
