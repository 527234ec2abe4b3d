using Xamarin.Forms;

namespace Dortevel.Controls
{
    /// <summary>
    /// A WebView whose Android renderer loads Url instead of Source.
    /// </summary>
    public class CustomWebView : WebView
    {
        public static readonly BindableProperty UrlProperty = BindableProperty.Create(nameof(Url), typeof(string), typeof(CustomWebView), null);

        public string Url { get => (string)GetValue(UrlProperty); set => SetValue(UrlProperty, value); }
    }
}
