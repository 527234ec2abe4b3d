using Dortevel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermAndConditionsPage : ContentPage
    {
        /// <summary>
        /// showHtml shows the bundled terms file instead of the text from the server.
        /// </summary>
        public TermAndConditionsPage(bool showHtml)
        {
            InitializeComponent();
            BindingContext = new TermAndConditionsViewModel(showHtml);
        }
    }
}
