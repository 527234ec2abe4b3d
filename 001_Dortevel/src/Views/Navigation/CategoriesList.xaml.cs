/*
 * On Android only, sizes the menu icon by the file it shows: each change of its Source sets a
 * requested width picked by file name.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace Dortevel.Views.Navigation {
    public partial class CategoriesList : ContentView {
        public CategoriesList() {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.Android) {
                imgIcon.PropertyChanged += ImgIcon_PropertyChanged;
            }
        }

        void ImgIcon_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "Source") {
                // A source that isn't a file image yields null and matches neither name, so the
                // width stays as it was.
                if ((((sender as Image).Source) as FileImageSource)?.File.ToString() == "hamburguer_iconMenu") {
                    (sender as Image).WidthRequest = 25;
                } else if ((((sender as Image).Source) as FileImageSource)?.File.ToString() == "meliponasiconMenu.png") {
                    (sender as Image).WidthRequest = 34;
                }
            }
        }
    }
}
