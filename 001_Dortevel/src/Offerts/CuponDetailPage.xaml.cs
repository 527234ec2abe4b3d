/*
 * Shows a post's detail image and copies the image view's loading state into a new view model each
 * time that state changes. The handler is attached before the source is set, so it catches any
 * loading change that setting the source causes.
 */
using System.ComponentModel;
using Dortevel.Model;
using Dortevel.Views.Base;
using Xamarin.Forms;

namespace Dortevel.Offerts
{
    public partial class CuponDetailPage : BasePage
    {
        public CuponDetailPage(Post productHeader) : base(true)
        {
            InitializeComponent();
            BindingContext = new CuponDetailViewModel();

            coponDetail.PropertyChanged += CoponDetail_PropertyChanged;
            coponDetail.Source = productHeader.DetaildImage;
        }

        void CoponDetail_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsLoading")
            {
                (BindingContext as CuponDetailViewModel).ImageLoading = coponDetail.IsLoading;
                coponDetail.Aspect = Aspect.AspectFill;
            }
        }

    }
}
