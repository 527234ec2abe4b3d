/*
 * Shows a web address in one of two XAML-defined web view controls, Browser on iOS and
 * webViewAndroid elsewhere. The main constructor takes the address, can hide the Shell navigation
 * bar, and reports screen entry and the visited address to Firebase. The parameterless constructor
 * reads the address from the "urlPage" app setting instead.
 */
using Dortevel.Services;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dortevel
{
  public partial class WebViewPage : Views.Base.BasePage
  {
    public WebViewPage(string urlPage, bool frommenu = true, bool hideNavBar = false) : base(frommenu)
    {
      InitializeComponent();

      if (Device.RuntimePlatform == "iOS")
      {
        Browser.Source = urlPage;
      }
      else
      {
        webViewAndroid.Source = urlPage;
        webViewAndroid.Url = urlPage;
      }

      if (hideNavBar)
      {
        Xamarin.Forms.Shell.SetNavBarIsVisible(this, false);
      }
      // The analytics calls run on a thread-pool task, so the constructor returns without waiting
      // for them.
      Task.Run(() =>
      {
        string screenName = nameof(WebView);

        FirebaseService.SetLogData("screen_id", this.GetType().Name);
        FirebaseService.LogEvent(FirebaseService.EventName.screen_enter);
        FirebaseService.SetCurrentScreen(screenName);

        FirebaseService.SetLogData("url_visited", urlPage);
        FirebaseService.LogEvent(FirebaseService.EventName.user_action);
      });
    }

    private void Handle_Focused(object sender, FocusEventArgs e)
    {
      if (Device.RuntimePlatform == "iOS")
      {
      }
    }

    public WebViewPage() : base(true)
    {
      InitializeComponent();

      string url = Dortevel.Helpers.AppSettings.GetProperty("urlPage");

      // Here only Android and iOS are matched, so other platforms load no address.
      if (Device.RuntimePlatform == "Android")
      {
        webViewAndroid.Navigated += NavigatedHandler;
        webViewAndroid.Source = url;
        webViewAndroid.Url = url;
      }
      else if (Device.RuntimePlatform == "iOS")
      {
        Browser.Source = url;
      }
    }

    private void NavigatedHandler(object sender, WebNavigatedEventArgs e)
    {
    }
  }
}
