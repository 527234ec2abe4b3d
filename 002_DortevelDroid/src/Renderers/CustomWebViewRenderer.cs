/*
 * Replaces the Forms WebView on Android with a native WebView that loads the CustomWebView's Url
 * and uses a client that cancels any load hitting an SSL certificate error.
 */
using Android.Content;
using Android.Webkit;
using Dortevel.Controls;
using Dortevel.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomWebView), typeof(CustomWebViewRenderer))]
namespace Dortevel.Droid.Renderers
{
    public class CustomWebViewRenderer : WebViewRenderer
    {

        /// <summary>
        /// Context kept from the constructor to build the native WebView.
        /// </summary>
        Context _context;

        public CustomWebViewRenderer(Context context) : base(context)
        {
            _context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                CustomWebView control = this.Element as CustomWebView;

                Android.Webkit.WebView webView = new Android.Webkit.WebView(_context);
                webView.LoadUrl(control?.Url);
                webView.SetWebViewClient(new MyWebViewClient());
                SetNativeControl(webView);
            }
        }
    }
    public class MyWebViewClient : WebViewClient
    {      
        public override void OnReceivedSslError(Android.Webkit.WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
        {
            // Cancelling the handler stops the load instead of proceeding past the certificate
            // error.
            handler.Cancel();
        }
    }
}
