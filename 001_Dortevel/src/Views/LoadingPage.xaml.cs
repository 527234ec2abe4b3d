/*
 * A Xamarin.Forms page whose layout comes only from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPage : ContentPage
    {
        public LoadingPage()
        {
            // Builds the elements declared in the XAML.
            InitializeComponent();
        }
    }
}
