// Stand-in for the NuGet package ZXing.Net.Mobile.Forms (not served here): only the members the app uses.
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    /// <summary>What the camera scanner looks for.</summary>
    public class MobileBarcodeScanningOptions
    {
        public bool? AutoRotate { get; set; }
        public bool? TryHarder { get; set; }
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    /// <summary>
    /// The full-screen camera scanner. There is no camera here: the device stand-in delivers a
    /// decoded code with RaiseScanResult, and the page shows its overlay texts.
    /// </summary>
    public class ZXingScannerPage : ContentPage
    {
        readonly Label topText = new Label { HorizontalTextAlignment = TextAlignment.Center };
        readonly Label bottomText = new Label { HorizontalTextAlignment = TextAlignment.Center };

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null)
        {
            Options = options ?? new MobileBarcodeScanningOptions();
            Content = new StackLayout { Children = { topText, bottomText } };
        }

        public event ScanResultDelegate OnScanResult;

        public MobileBarcodeScanningOptions Options { get; }

        public string DefaultOverlayTopText
        {
            get => topText.Text;
            set => topText.Text = value;
        }

        public string DefaultOverlayBottomText
        {
            get => bottomText.Text;
            set => bottomText.Text = value;
        }

        public bool DefaultOverlayShowFlashButton { get; set; }

        /// <summary>
        /// A code was decoded by the camera. Codes of a format the options do not ask for are
        /// ignored, as the scanner would not decode them.
        /// </summary>
        public void RaiseScanResult(Result result)
        {
            if (result == null)
                return;
            var formats = Options.PossibleFormats;
            if (formats != null && formats.Count > 0 && !formats.Contains(result.BarcodeFormat))
                return;
            OnScanResult?.Invoke(result);
        }
    }
}
