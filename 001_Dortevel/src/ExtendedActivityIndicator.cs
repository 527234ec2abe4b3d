using Xamarin.Forms;

namespace Dortevel
{
    /// <summary>
    /// Activity indicator that pages start and stop from code (OffertPage follows its view
    /// model's IsBusy). It is hidden while stopped, so it takes no room on the page.
    /// </summary>
    public class ExtendedActivityIndicator : ActivityIndicator
    {
        public ExtendedActivityIndicator()
        {
            IsRunning = false;
            IsVisible = false;
        }

        public void Start()
        {
            IsVisible = true;
            IsRunning = true;
        }

        public void Stop()
        {
            IsRunning = false;
            IsVisible = false;
        }
    }
}
