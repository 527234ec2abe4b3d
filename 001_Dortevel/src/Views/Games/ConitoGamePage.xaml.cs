/*
 * Hosts a web-view game whose new-high-score callback forwards the score string to the view
 * model's save command, and on each appearance notifies the view model and refreshes the icon
 * badge from a stored setting.
 */
using Dortevel.ViewModels.Games;
using Dortevel.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Games
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConitoGamePage : BasePage
    {
        public ConitoGamePage() : base(true)
        {
            InitializeComponent();
            this.BindingContext = new ConitoGameViewModel();
            cWebView.RegisterAction(OnNewHightScore);
        }

        private void OnNewHightScore(string score)
        {
            (this.BindingContext as ConitoGameViewModel).OnSaveScoreCommand.Execute(score);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var viewModel = this.BindingContext as ConitoGameViewModel;

            if (viewModel != null)
            {
                viewModel.OnAppearing();
            }

            // Runs even when the view model is absent.
            this.IconNotificationBadge(Helpers.AppSettings.GetIntegerProperty("IconNotificationBadge"));
        }
    }
}
