/*
 * Code-behind for a Xamarin.Forms page that passes its appearing event to the bound view model and
 * focuses an Entry when its visibility changes.
 */
using Dortevel.ViewModels.Base;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Nps
{
    public partial class StarOptions123Page : ContentPage
    {
        /// <summary>
        /// Cast again on each access, so it follows later BindingContext changes.
        /// </summary>
        BaseViewModel ViewModel => BindingContext as BaseViewModel;

        public StarOptions123Page()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel.OnAppearing();
        }

        void Entry_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsVisible notifications request focus; other Entry property changes are
            // ignored.
            if (e.PropertyName == Entry.IsVisibleProperty.PropertyName)
            {
                var entry = sender as Entry;
                if (entry != null)
                    entry.Focus();
            }
        }
    }
}
