namespace Dortevel.Views.Walkthrough
{
    using Xamarin.Forms;

    /// <summary>
    /// Fourth step of the walkthrough carousel (WalkthroughMainPage): redeeming points for
    /// benefits. Same content as Walkthrough4Page, without the page's background and dots, which
    /// the carousel page draws.
    /// </summary>
    public partial class Wt4View : ContentView
    {
        public Wt4View()
        {
            InitializeComponent();
        }
    }
}
