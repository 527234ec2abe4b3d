/*
 * Code-behind for a walkthrough page whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Walkthrough
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Walkthrough2Page : ContentPage
	{
		public Walkthrough2Page()
		{
            // Builds the controls declared in the paired XAML file.
            InitializeComponent();
		}
	}
}
