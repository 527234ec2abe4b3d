/*
 * Tracks whether the coupon image is still loading, starting as true. Every set raises a change
 * notification named IsBusy, even when the value is unchanged.
 */
using Dortevel.ViewModels.Base;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Dortevel.Offerts
{
    public class CuponDetailViewModel : BaseViewModel
    {
        bool _imageLoading = true;

        public bool ImageLoading
        {
            get { return _imageLoading; }
            set
            {
                _imageLoading = value;
                OnPropertyChanged("IsBusy");
            }
        }

    }
}
