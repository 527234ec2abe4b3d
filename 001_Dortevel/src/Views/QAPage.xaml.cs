/*
 * Code-behind for a compiled XAML page that builds its layout and binds it to a view model.
 */
using Dortevel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QAPage : ContentPage
    {
        public QAPage()
        {
            InitializeComponent();
            // Each page instance creates its own QAViewModel, which the XAML bindings resolve
            // against.
            BindingContext = new QAViewModel();
        }
    }
}
