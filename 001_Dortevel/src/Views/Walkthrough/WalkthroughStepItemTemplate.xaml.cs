/*
 * Code-behind for a walkthrough step item view, with its XAML layout compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Walkthrough
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalkthroughStepItemTemplate : WalkthroughBaseStepItemTemplate
    {
        public WalkthroughStepItemTemplate()
        {
            // Creates the XAML-declared elements; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
