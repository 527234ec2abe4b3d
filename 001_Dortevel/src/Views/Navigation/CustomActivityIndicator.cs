using Xamarin.Forms;

namespace Dortevel.Views.Navigation
{
    /// <summary>
    /// White spinner of InitializePage, started and stopped by the page as it appears and
    /// disappears.
    /// </summary>
    public class CustomActivityIndicator : ActivityIndicator
    {
        public CustomActivityIndicator()
        {
            Color = Color.White;
            IsRunning = false;
        }

        public void Start()
        {
            IsVisible = true;
            IsRunning = true;
        }

        public void Stop()
        {
            IsRunning = false;
        }
    }
}
