/*
 * Base class for the app's view models: it raises property-change notifications, logs screen enter
 * and exit events through FirebaseService when PageName is set, offers back-navigation commands
 * over Shell.Current, and shows a modal LoadingPage while IsBusy is true. The IsBusy setter reacts
 * only to a real change: true pushes the loading page through StartHud, and false pops it through
 * StopHud. StartHud keeps its push task in _hudTask so that StopHud can await it before checking
 * the modal stack. A quick true-then-false toggle therefore pops only after the push has finished.
 * Subclasses use OnAppearing, OnDisappearing, OnBackButtonPressed and IconNotificationBadge as
 * hooks.
 */
using Dortevel.Services;
using Dortevel.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dortevel.ViewModels.Base
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        string _Title;
        string _pageName;

        string _SubTitle;

        bool _isBusy;



        public EventHandler DismmisBusy { get; set; }

        /// <summary>
        /// Loading page shown while busy. StartHud creates it on first use and StopHud clears it at
        /// its end, so each busy cycle gets a new page.
        /// </summary>
        Page _loadingBox;

        /// <summary>
        /// Push operation from the latest StartHud. StopHud awaits it so it does not test the modal
        /// stack before the page has been pushed.
        /// </summary>
        Task _hudTask;

        protected BaseViewModel()
        {
            // GoBackCommand has only a getter, so it has to be built here; its action pops the
            // current Shell page on the main thread.
            GoBackCommand = new Command(async () =>
                 {
                     await ExecuteGoBackCommand();
                 });
        }

        /// <summary>
        /// Back-button hook; the base returns false and subclasses may override it.
        /// </summary>
        public virtual bool OnBackButtonPressed()
        {
            return false;
        }

        public virtual void OnAppearing()
        {
            // Title is cleared on every appearance, so a subclass that wants a title sets it after
            // calling base.
            Title = string.Empty;

            // Logging happens only for screens that set PageName. The runtime type name goes in as
            // screen_id, and PageName becomes the current screen name.
            if (!String.IsNullOrEmpty(PageName))
            {
                FirebaseService.SetLogData("screen_id", this.GetType().Name);
                FirebaseService.LogEvent(FirebaseService.EventName.screen_enter);
                FirebaseService.SetCurrentScreen(PageName);
            }
        }

        public virtual void OnDisappearing()
        {
            if (!String.IsNullOrEmpty(PageName))
            {
                FirebaseService.SetLogData("screen_id", this.GetType().Name);
                FirebaseService.LogEvent(FirebaseService.EventName.screen_exit);
            }
        }

        public string Title
        {
            get
            {
                return _Title;
            }

            set
            {
                _Title = value;
                OnPropertyChanged();
            }
        }



        public string PageName
        {
            get
            {
                return _pageName;
            }

            set
            {
                _pageName = value;
                OnPropertyChanged();
            }
        }

        public virtual bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            set
            {
                // SetProperty returns false when the value is unchanged, so setting IsBusy = true
                // twice pushes only one loading page.
                if (SetProperty(ref _isBusy, value))
                {
                    if (IsBusy)
                    {
                        StartHud();
                    }
                    else
                    {
                        StopHud();
                    }
                }
            }
        }

        public string Subtitle
        {
            get
            {
                return _SubTitle;
            }

            set
            {
                _SubTitle = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Compares using EqualityComparer&lt;T&gt;.Default; on a match it returns false and raises
        /// nothing. Otherwise it stores the value, runs onChanged before the notification, and
        /// raises PropertyChanged under the caller's member name. For example, _isBusy false set to
        /// true returns true.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;

            if (onChanged != null)
                onChanged();

            OnPropertyChanged(propertyName);
            return true;
        }

        Command _GoBackCommand;

        /// <summary>
        /// Built lazily on first access; it pops the top modal page on the main thread and does not
        /// wait for the pop to finish.
        /// </summary>
        public virtual Command OnGoBackModalCommand => _GoBackCommand ?? (_GoBackCommand = new Command(ExecuteGoBackModalCommand));

        private void ExecuteGoBackModalCommand()
        {
            Device.BeginInvokeOnMainThread(async () => await Shell.Current.Navigation.PopModalAsync());
        }

        public virtual ICommand GoBackCommand { get; }

        private async Task ExecuteGoBackCommand()
        {
            await Device.InvokeOnMainThreadAsync(async () => await Shell.Current.Navigation.PopAsync());
        }

        public async void StartHud()
        {
            try
            {
                if (_loadingBox == null)
                    _loadingBox = new LoadingPage();

                // A second StartHud before StopHud finds the page already on the modal stack and
                // does not push it again.
                if (!Shell.Current.Navigation.ModalStack.Contains(_loadingBox))
                {
                    _hudTask = Device.InvokeOnMainThreadAsync(async () =>
                    {
                        try
                        {
                            await Shell.Current.Navigation.PushModalAsync(_loadingBox, true);
                        }
                        catch
                        {

                        }
                    });
                    await _hudTask;
                }
            }
            catch (Exception)
            {


            }
        }

        public async void StopHud()
        {
            try
            {
                // If StartHud never created a page, there is nothing to pop.
                if (_loadingBox == null)
                    return;
                if (_hudTask != null)
                    await _hudTask;
                if (Shell.Current.Navigation.ModalStack.Contains(_loadingBox))
                {
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        try
                        {
                            // The pop goes through the loading page's own Navigation.
                            await _loadingBox.Navigation.PopModalAsync(true);
                        }
                        catch
                        {

                        }
                    });
                }
            }
            catch (Exception)
            {


            }

            // Cleared after every attempt, so the next StartHud creates a new LoadingPage.
            _loadingBox = null;

        }

        public virtual void IconNotificationBadge(int value)
        {
        }


        ICommand _onTapBackCommand;
        public ICommand OnTapBackCommand => _onTapBackCommand ?? (_onTapBackCommand = new Command(ExecuteTapBackCommand));

        private void ExecuteTapBackCommand(object obj)
        {
            // Pops the current page with animation; the command returns without waiting for the
            // pop.
            Shell.Current.Navigation.PopAsync(true);
        }

        bool _isLoading;
        /// <summary>
        /// Plain notifying flag with no side effects, unlike IsBusy.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }

            set
            {
                SetProperty(ref _isLoading, value);
            }
        }
    }

}
