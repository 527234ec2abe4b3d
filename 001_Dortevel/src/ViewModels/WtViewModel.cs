/*
 * Backs a walkthrough shown as a modal page. It fills an observable list with five WtModel items
 * whose IDs are 0 to 4, and Position indexes into that list. Swipe commands move Position within
 * the list bounds. Both the register and close commands pop the modal, and only close then runs
 * the optional callback given to the constructor.
 */
using Dortevel.Helpers;
using Dortevel.ViewModels.Base;
using Dortevel.Views;
using Dortevel.Views.Walkthrough;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dortevel.ViewModels
{
    public class WtViewModel : BaseViewModel
    {
        #region Attributes

        private ObservableCollection<WtModel> _itemsViews = new ObservableCollection<WtModel>();
        private int _position;
        /// <summary>
        /// Optional callback from the constructor, run only by the close command and not by the
        /// register command.
        /// </summary>
        private Action _callOnClose;

        #endregion

        #region Commands

        private ICommand _onRegisterComand;
        private ICommand _onSwipeLeftRegisterComand;
        private ICommand _onSwipeRightRegisterComand;
        private ICommand _onCloseCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// WtViewModel ViewModel Constructor
        /// </summary>
        public WtViewModel(Action callOnClose = null)
        {
            _callOnClose = callOnClose;
            // Subscribed before LoadingDataAsync, so each of the five Adds raises PropertyChanged
            // for ItemsViews.
            ItemsViews.CollectionChanged += ItemsViews_CollectionChanged;
            LoadingDataAsync();
        }

        /// <summary>
        /// Attached only to the collection created with the instance; a collection assigned later
        /// through the setter gets no handler.
        /// </summary>
        void ItemsViews_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("ItemsViews");
        }

        #endregion

        #region Properties

        public ObservableCollection<WtModel> ItemsViews
        {
            get { return _itemsViews; }
            set { SetProperty(ref _itemsViews, value); }
        }

        public int Position 
        {
            get { return _position; }
            set { SetProperty(ref _position, value); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Runs synchronously and adds IDs 0 to 4 in order, which makes 0 to 4 the valid Position
        /// range.
        /// </summary>
        void LoadingDataAsync()
        {
                ItemsViews.Add(new WtModel()
                {
                    ID = 0
                });

                ItemsViews.Add(new WtModel()
                {
                    ID = 1
                });

                ItemsViews.Add(new WtModel()
                {
                    ID = 2
                });

                ItemsViews.Add(new WtModel()
                {
                    ID = 3
                });

                ItemsViews.Add(new WtModel()
                {
                    ID = 4
                });
        }

        public ICommand OnRegisterCommand
        {
            get { return _onRegisterComand ?? (_onRegisterComand = new Command(ExecuteRegisterCommand)); }
        }

        /// <summary>
        /// Pops the modal without running _callOnClose.
        /// </summary>
        private async void ExecuteRegisterCommand(object obj)
        {
            await Shell.Current.Navigation.PopModalAsync(true);
        }

        public ICommand OnSwipeLeftCommand
        {
            get { return _onSwipeLeftRegisterComand ?? (_onSwipeLeftRegisterComand = new Command(ExecuteSwipeLeftCommand)); }
        }

        /// <summary>
        /// A left swipe moves forward: Position rises and is capped at Count - 1, which is 4 with
        /// five items.
        /// </summary>
        private async void ExecuteSwipeLeftCommand(object obj)
        {
            // Swipe to left
            if (Position < ItemsViews.Count - 1)
            {
                Position++;
            }
        }

        public ICommand OnSwipeRightCommand
        {
            get { return _onSwipeRightRegisterComand ?? (_onSwipeRightRegisterComand = new Command(ExecuteSwipeRightCommand)); }
        }

        /// <summary>
        /// A right swipe moves back and stops at 0.
        /// </summary>
        private async void ExecuteSwipeRightCommand(object obj)
        {
            // Swipe to Right
            if (Position > 0)
            {
                Position--;
            }
        }

        public ICommand OnCloseCommand
        {
            get { return _onCloseCommand ?? (_onCloseCommand = new Command(ExecuteCloseCommand)); }
        }

        private async void ExecuteCloseCommand(object obj)
        {
            await Shell.Current.Navigation.PopModalAsync(true);
            // Runs only after the pop has been awaited, so the callback sees the modal already
            // closed.
            _callOnClose?.Invoke();
        }
        #endregion
    }
}
