/*
 * Walkthrough page that binds to itself so its XAML can reach a close command, which pops the
 * Shell navigation stack with animation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Walkthrough
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Walkthrough3Page : ContentPage
    {
        private Command _onCloseComand;
        /// <summary>
        /// Created on first read and reused for every later read.
        /// </summary>
        public Command OnCloseCommand => _onCloseComand ?? (_onCloseComand = new Command(ExecuteCloseCommand));
        public Walkthrough3Page()
        {
            InitializeComponent();
            BindingContext = this;
        }

        private void ExecuteCloseCommand(object obj)
        {
            Shell.Current.Navigation.PopAsync(true);
        }
    }
}
