/*
 * Shows one poll as a popup page: it builds its view model from the given poll, subscribes to that
 * view model's ScrollNext event, and passes each appearance of the page on to the view model.
 */
using Dortevel.Model;
using Dortevel.ViewModels;
using Dortevel.ViewModels.Poll;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Poll
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PollDetailsPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PollDetailsPage(Model.Poll poll = null)
        {
            InitializeComponent();
            // A null poll goes straight to the view model; the casts below depend on
            // BindingContext still holding this view model.
            BindingContext = new PollDetailsViewModel(poll);
            (BindingContext as PollDetailsViewModel).ScrollNext += Handle_ScrollNext;
        }

        protected override void OnAppearing()
        {
            // The popup base handles its own appearing before the view model is told.
            base.OnAppearing();
            (BindingContext as PollDetailsViewModel).OnAppearing();
        }

        void Handle_ScrollNext(Question question)
        {
        }
    }
}
