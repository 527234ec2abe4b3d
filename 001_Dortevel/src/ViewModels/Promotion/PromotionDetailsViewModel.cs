/*
 * Presents one Model.Promotion on a details page. Its text and image properties read through Promo
 * with null propagation, and the image size is derived from the screen width. The commands toggle
 * the details panel and move Position through Images. ScrollToEnd is a callback the view assigns,
 * and it is invoked after the details become visible.
 */
using Dortevel.Model;
using Dortevel.ViewModels.Base;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Runtime.CompilerServices;

namespace Dortevel.ViewModels.Promotion
{
    public class PromotionDetailsViewModel : BaseViewModel
    {
        #region Attributes
        private Model.Promotion _promotion;
        private ICommand _onShowDetailsCommand;
        private ICommand _onScrollLeftCommand;
        private ICommand _onScrollRightCommand;
        private Command _refreshCommand;
        /// <summary>
        /// Index into Images; the scroll commands keep it between 0 and Images.Count - 1.
        /// </summary>
        private int _position;

        /// <summary>
        /// Set by the view; invoked null-safely, so leaving it unset only skips the scroll.
        /// </summary>
        public Action ScrollToEnd;

        /// <summary>
        /// Only their ratio matters: HeightImage scales WidthImage by _imageH/_imageW.
        /// </summary>
        private double _imageH = 498;
        private double _imageW = 355;
        /// <summary>
        /// Details start visible, so the first toggle hides them.
        /// </summary>
        private bool _showDetails = true;
        #endregion Attributes

        #region Constructors

        public PromotionDetailsViewModel(Model.Promotion promotion)
        {
            Promo = promotion;
        }

        #endregion Constructors

        #region Properties

        public double WidthImage
        {
            // Screen width minus 20 units.
            get { return App.ScreenWidth - 20; }
        }
        public double HeightImage
        {
            // Keeps the 498:355 ratio, e.g. ScreenWidth 375 gives width 355 and height 498.
            get { return WidthImage * (_imageH/_imageW); }
        }
        public string Image
        {
            // Null when Promo is null, as for the other forwarding properties.
            get { return Promo?.Image; }
        }

        public string ImagePromo
        {
            get { return Promo?.ImageDetails; }
        }

        public string Name
        {
            get { return Promo?.ProductName; }
        }

        public string Promotion
        {
            get { return Promo?.Promo; }
        }

        public string PromotionText
        {
            get { return Promo?.PromoTexto; }
        }

        public string Message
        {
            get { return Promo?.Message; }
        }

        public List<string> Images
        {
            get { return Promo?.Images; }
        }
        /// <summary>
        /// Builds a new collection on every read, with one equal star column per image, e.g. three
        /// images give three columns of one third each.
        /// </summary>
        public ColumnDefinitionCollection ItemNumber
        {
            get { 
                var column = new ColumnDefinitionCollection();
                foreach(var image in Images){
                    column.Add(new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star) });
                }
                return column; 
            }
        }
       
        public Model.Promotion Promo
        {
            get => _promotion;
            set => SetProperty(ref _promotion, value);
        }

        public bool ShowDetails
        {
            get => _showDetails;
            set => SetProperty(ref _showDetails, value);
        }

        public int Position
        {
            get => _position;
            set => SetProperty(ref _position, value);
        }

        #endregion Properties

        #region Commands

        public ICommand OnShowDetailsCommand
        {
            // Created on first read and cached, like the other three commands.
            get { return _onShowDetailsCommand ?? (_onShowDetailsCommand = new Command(ExecuteShowDetailsCommand)); }
        }
        public ICommand OnScrollLeftCommand
        {
            get { return _onScrollLeftCommand ?? (_onScrollLeftCommand = new Command(ExecuteScrollLeftCommand)); }
        }
        public ICommand OnScrollRightCommand
        {
            get { return _onScrollRightCommand ?? (_onScrollRightCommand = new Command(ExecuteScrollRightCommand)); }
        }
        public Command RefreshCommand
        {
            get { return _refreshCommand ?? (_refreshCommand = new Command(ExecuteRefreshCommand)); }
        }

        private async void ExecuteShowDetailsCommand(object obj)
        {
            ShowDetails = !ShowDetails;

            // Only when the panel becomes visible does it wait 0.3 s and then ask the view to
            // scroll to the end; hiding does nothing more.
            if (ShowDetails)
            {
                await Task.Delay(TimeSpan.FromSeconds(0.3));
                ScrollToEnd?.Invoke();
            }
        }

        private async void ExecuteScrollLeftCommand(object obj)
        {
            // Swipe to left
            if (Position > 0)
            {
                // Stops at 0, so a scroll left on the first image is ignored.
                Position--;
            }
        }

        private async void ExecuteScrollRightCommand(object obj)
        {
            // Swipe to right
            if (Position < Images.Count - 1)
            {
                // With three images, Position 2 is the last and stays unchanged.
                Position++;
            }
        }

        private async void ExecuteRefreshCommand(object obj)
        {

        }
        #endregion

    }
}
