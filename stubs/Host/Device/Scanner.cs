// Plain stand-in for the phone: the camera of the barcode/QR scanner. "scan TEXT" hands TEXT to the
// ZXing scanner page on screen as a decoded code (of the first format the page asks for, else QR).
using System.Linq;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace Dortevel.Host
{
    static class Scanner
    {
        public static void Scan(Phone phone, string text)
        {
            var main = Application.Current.MainPage;
            var pages = new[] { main?.Navigation.ModalStack.LastOrDefault(), Shell.Current?.CurrentPage, main }
                .Concat(main?.Navigation.NavigationStack ?? new Page[0]);
            var scanner = pages.OfType<ZXingScannerPage>().LastOrDefault()
                          ?? (main?.Navigation.ModalStack.LastOrDefault() as NavigationPage)?.CurrentPage as ZXingScannerPage;
            if (scanner == null)
            {
                Phone.Log("no scanner is open");
                return;
            }
            var format = scanner.Options.PossibleFormats?.FirstOrDefault() ?? BarcodeFormat.QR_CODE;
            if (scanner.Options.PossibleFormats == null || scanner.Options.PossibleFormats.Count == 0) format = BarcodeFormat.QR_CODE;
            scanner.RaiseScanResult(new Result(text, null, null, format));
        }
    }
}
