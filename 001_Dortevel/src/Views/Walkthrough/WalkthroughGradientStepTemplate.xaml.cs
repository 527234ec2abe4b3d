/*
 * Code-behind for a walkthrough step view whose XAML is compiled at build time.
 */
namespace Dortevel.Views.Walkthrough
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalkthroughGradientStepTemplate : WalkthroughBaseStepItemTemplate
    {
        public WalkthroughGradientStepTemplate()
        {
            // Builds the controls declared in the paired XAML; without this call the template
            // stays empty.
            InitializeComponent();
        }
    }
}
