/*
 * Shows a popup with a bound image whose on-screen size is worked out once, in the constructor.
 * The width fills the display minus a margin, and the height is that width scaled by a ratio
 * chosen by level. The page is its own binding context, and its property setters raise change
 * notifications for the XAML. A tap goes through the Close delegate, which pops the popup from the
 * Shell's navigation.
 */
using System;
using Dortevel.Helpers;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Dortevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MiDortevelNext1BenefitsPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Height-to-width multipliers that SizeImage applies for levels 1 to 3.
        /// </summary>
        private const double _imageSizeLevel1 = 0.8228882551193237;
        private const double _imageSizeLevel2 = 1.0599454641342163;
        private const double _imageSizeLevel3 = 1.0735695362091064;

        /// <summary>
        /// Private delegate that the constructor wires to Hanlde_Close, and that the tap handler
        /// invokes.
        /// </summary>
        private System.Action Close;

        private double _widthImage;
        private double _heightImage;
        private string _image = "";
        private string _level = "1";

        public MiDortevelNext1BenefitsPopupPage(string image, string level)
        {
            InitializeComponent();

            // Bindings in the XAML resolve against this page's own properties.
            BindingContext = this;

            Image = image;

            // Must be set before SizeImage runs, because it reads this to pick the ratio.
            _level = level;

            Close += Hanlde_Close;

            SizeImage();
        }

        private async void Hanlde_Close()
        {
            await Shell.Current.Navigation.PopPopupAsync(true);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Close?.Invoke();
        }

        public string Image
        {
            get => _image;
            set
            {
                if (_image != value)
                {
                    _image = value;
                    OnPropertyChanged("Image");
                }
            }
        }

        public double WidthImage
		{
            get => _widthImage;
            set
			{
                _widthImage = value;
                OnPropertyChanged("WidthImage");
			} 
		}

        public double HeightImage
        {
            get => _heightImage;
            set
            {
                _heightImage = value;
                OnPropertyChanged("HeightImage");
            }
        }

        void SizeImage()
		{
            // Pixel width divided by density gives device-independent units, minus 17; for
            // example, 1080 px at density 3 gives 360 - 17 = 343.
            WidthImage = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density - 17d;

            switch (Helper.GetLevelFromServerId(_level))
            {
                case Enums.MiDortevelLevel.Level1:
                    {
                        HeightImage = WidthImage * _imageSizeLevel1;
                    }
                    break;
                case Enums.MiDortevelLevel.Level2:
                    {
                        HeightImage = WidthImage * _imageSizeLevel2;
                    }
                    break;
                case Enums.MiDortevelLevel.Level3:
                    {
                        HeightImage = WidthImage * _imageSizeLevel3;
                    }
                    break;
                // An unrecognized level leaves HeightImage at its default of 0.
                default: break;
            }
        }
    }
}
