/*
 * Shows one image in a popup, sized to the screen width and the user's level. The constructor sets
 * the image, links the Close action to removing this popup from the current Shell navigation, and
 * sizes the image once. Tapping raises Close. The page is its own binding context, so the XAML
 * reads Image, WidthImage and HeightImage, and each setter raises a change notification.
 */
using System;
using Dortevel.Enums;
using Dortevel.Helpers;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MiDortevel4BenefitsPopupPage 
        : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Height-to-width multipliers per level; levels 2 and 3 use the same value.
        /// </summary>
        const double _imageSizeLevel1 = 0.8228882551193237;
        const double _imageSizeLevel2 = 1.0980926752090454;
        const double _imageSizeLevel3 = 1.0980926752090454;

        Action Close;
        string _image = "";
        double _widthImage;
        double _heightImage;

        public MiDortevel4BenefitsPopupPage(string image)
        {
            InitializeComponent();

            // Lets the XAML bindings resolve against this page's own properties.
            BindingContext = this;
            Image = image;

            Close += Hanlde_Close;

            SizeImage();
        }

        async void Hanlde_Close()
        {
            await Shell.Current.Navigation.PopPopupAsync();
        }

        #region Close Popup
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Close?.Invoke();
        }
        #endregion

        #region Bindable
        public string Image
        {
            set
            {
                if (_image != value)
                {
                    _image = value;
                    OnPropertyChanged(nameof(Image));
                }
            }
            get
            {
                return _image;
            }
        }

        public double WidthImage
        {
            set
            {
                // Unlike Image, this raises a notification on every set, even when the value is
                // unchanged.
                this._widthImage = value; OnPropertyChanged(nameof(WidthImage));
            }
            get
            {
                return _widthImage;
            }
        }

        public double HeightImage
        {
            set
            {
                this._heightImage = value; OnPropertyChanged(nameof(HeightImage));
            }
            get
            {
                return _heightImage;
            }
        }
        #endregion

        #region Size Image Methods
        void SizeImage()
        {
            // Converts pixels to device-independent units and subtracts 17, e.g. 1080 px at
            // density 3 gives 360 - 17 = 343.
            WidthImage = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density - 17;

            // For Level1, 343 gives a height of about 282.2; a level outside these cases leaves
            // HeightImage at 0.
            switch (Helper.GetLevelFromLocalString())
            {
                case MiDortevelLevel.Level1:
                    HeightImage = WidthImage * _imageSizeLevel1;
                    break;
                
                case MiDortevelLevel.Level2:
                    HeightImage = WidthImage * _imageSizeLevel2;
                    break;
                
                case MiDortevelLevel.Level3:
                    HeightImage = WidthImage * _imageSizeLevel3;
                    break;
            }
        }


        #endregion
    }
}
