/*
 * Tracks which bottom tab is active and moves between tabs through Shell routes. CurrentTab is
 * worked out again on every read by substring checks on the current Shell location, and it keeps
 * the last stored value when no known route name appears. Setting it also copies the value to
 * App.TabSelected. The tap command receives a string option, pops the current page unless the tab
 * is Home, then goes to the matching absolute route.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Views;
using Xamarin.Forms;

namespace Dortevel.ViewModels
{
    public class TabBarViewModel : Base.BaseViewModel
    {
        private Tabs _currentTab;
        private Command _tapOnTabIten;

        private Dictionary<Tabs, Page> _tabsDic = new Dictionary<Tabs, Page>();

        public TabBarViewModel()
        {
            CurrentTab = App.TabSelected;
        }
        public bool IsGuest =>
           AppMobileSettings.IsGuestUser;
        /// <summary>
        /// The tab bar is shown for logged-in users and for guests alike.
        /// </summary>
        public bool ShowTab
        {
            get => (AppMobileSettings.IsLogin || AppMobileSettings.IsGuestUser);
        }

        public Tabs CurrentTab
        {
            // The home check stands outside the else-if chain, so a location that contains "home"
            // and also a later name such as "stores" ends on the later tab.
            get
            {
                if (Shell.Current.CurrentState.Location.OriginalString.Contains("home"))
                {
                    _currentTab = Tabs.Home;
                }

                if (Shell.Current.CurrentState.Location.OriginalString.Contains("midortevel"))
                {
                    _currentTab = Tabs.MiDortevel;
                }
                else if (Shell.Current.CurrentState.Location.OriginalString.Contains("card"))
                {
                    _currentTab = Tabs.Card;
                }
                else if (Shell.Current.CurrentState.Location.OriginalString.Contains("shopping"))
                {
                    _currentTab = Tabs.Shopping;
                }
                else if (Shell.Current.CurrentState.Location.OriginalString.Contains("promotions"))
                {
                    _currentTab = Tabs.Promotions;
                }
                else if (Shell.Current.CurrentState.Location.OriginalString.Contains("stores"))
                {
                    _currentTab = Tabs.Stores;
                }
                else if (Shell.Current.CurrentState.Location.OriginalString.Contains("profile"))
                {
                    _currentTab = Tabs.Profile;
                }
                else if (Shell.Current.CurrentState.Location.OriginalString.Contains("settings"))
                {
                    _currentTab = Tabs.Settings;
                }
                // When no name matches, the field keeps its previous value, which starts as
                // App.TabSelected from the constructor.
                return _currentTab;
            }
            set
            {
                if (SetProperty(ref _currentTab, value))
                {
                    // This reads CurrentTab through the getter, so App.TabSelected receives the
                    // value derived from the Shell location, which can differ from the value just
                    // assigned.
                    App.TabSelected = CurrentTab;
                }
            }
        }

        public Command TapOnTabIten => _tapOnTabIten ?? (_tapOnTabIten = new Command<string>(ExecuteTapOnTabItenCommand));

        private async void ExecuteTapOnTabItenCommand(string option)
        {
            if (CurrentTab != Tabs.Home)
            {
                // Not awaited, so the switch below runs as soon as the pop has started.
                Shell.Current.Navigation.PopAsync(false);
            }

            // Options "0" to "4" map to Home, Shopping, Promotions, Stores and MiDortevel. Home,
            // Shopping and MiDortevel also navigate when the tab matches but the route does not;
            // Promotions and Stores compare only the tab.
            switch (option)
            {
                // Options "0" to "4" map to Home, Shopping, Promotions, Stores and MiDortevel.
                // Home, Shopping and MiDortevel also navigate when the tab matches but the route
                // does not; Promotions and Stores compare only the tab.
                case "0":
                    if (CurrentTab != Tabs.Home || !Shell.Current.CurrentState.Location.OriginalString.Contains("home"))
                    {
                        CurrentTab = Tabs.Home;
                        // The "//" prefix makes this an absolute Shell route rather than a push
                        // onto the current stack.
                        await Shell.Current.GoToAsync("//home");
                    }
                    break;
                case "1":
                    if (CurrentTab != Tabs.Shopping || !Shell.Current.CurrentState.Location.OriginalString.Contains("shopping"))
                    {
                        CurrentTab = Tabs.Shopping;
                        await Shell.Current.GoToAsync("//shopping");
                    }
                    break;
                case "2":
                    if (CurrentTab != Tabs.Promotions)
                    {
                        CurrentTab = Tabs.Promotions;
                        await Shell.Current.GoToAsync("//promotions");
                    }                 
                    break;
                case "3":
                    if (CurrentTab != Tabs.Stores)
                    {
                        try
                        {
                            CurrentTab = Tabs.Stores;
                            // Only this navigation is wrapped: a failure is written to the console
                            // instead of escaping the async void handler.
                            await Shell.Current.GoToAsync("//stores");
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex);
                        }
                    }
                    break;
                case "4":
                    if (CurrentTab != Tabs.MiDortevel || !Shell.Current.CurrentState.Location.OriginalString.Contains("midortevel"))
                    {
                        CurrentTab = Tabs.MiDortevel;
                        await Shell.Current.GoToAsync("//midortevel");
                    }
                    break;
            }
        }
    }
}
