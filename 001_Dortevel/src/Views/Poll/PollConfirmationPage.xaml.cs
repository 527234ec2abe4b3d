/*
 * Confirmation popup page for a poll, whose two commands either close the popup or close it and
 * then push a poll details page. The page is its own binding context, so the XAML reaches the
 * commands through the properties below.
 */
using Dortevel.Helpers;
using Dortevel.Model;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Poll
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PollConfirmationPage
    {
        #region "Variables"
        private CommandExtended _onCloseCommand;
        private CommandExtended _onStartRetoPreguntasCommand;
        private Model.Poll _item;
        #endregion

        #region "Constructores"
        public PollConfirmationPage(Model.Poll item)
        {
            _item = item;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            this.BindingContext = this;
        }
        #endregion

        #region "Propiedades"
        /// <summary>
        /// Each command is created on first read and then cached, so every binding gets the same
        /// instance.
        /// </summary>
        public CommandExtended OnStartRetoPreguntasCommand => _onStartRetoPreguntasCommand ?? (_onStartRetoPreguntasCommand = new CommandExtended(ExecuteStartRetoPreguntasCommand));
        public CommandExtended OnCloseCommand => _onCloseCommand ?? (_onCloseCommand = new CommandExtended(ExecuteOnCloseCommand));
        #endregion

        #region "Métodos privados"
        private async Task ExecuteOnCloseCommand()
        {
            // Removal is queued on the main thread and not awaited, so this method returns before
            // the popup is gone.
            Device.BeginInvokeOnMainThread(async () => {
                await App.AppNavigation.RemovePopupPageAsync(this, true);
            });
        }
        private async Task ExecuteStartRetoPreguntasCommand()
        {
            // Closing comes first, but the removal it triggers is only queued, so the push below
            // can start before the popup disappears.
            OnCloseCommand.Execute(null);
            await NavigationPageHelper.Instance.PushAsync(new PollDetailsPage(null), true);
        }
        #endregion
    }
}
