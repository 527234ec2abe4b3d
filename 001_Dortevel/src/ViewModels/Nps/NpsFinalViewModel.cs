/*
 * Ends the NPS flow by popping the Shell stack to its root and then routing elsewhere. The option
 * command goes to the ticket route on tablets and to promotions on phones. The close command pops
 * without animation and goes home. The phone and close paths also clear
 * AppMobileSettings.IsOpenNPS.
 */
using Dortevel.Helpers;
using Dortevel.Services;
using Dortevel.ViewModels.Base;
using System;
using Xamarin.Forms;

namespace Dortevel.ViewModels.Nps
{
    public class NpsFinalViewModel : BaseViewModel
    {
        public Command OnOptionNpsCommand { get; }
        public Command OnCloseCommand { get; }

        public NpsFinalViewModel()
        {

            OnOptionNpsCommand = new Command(ExecuteOnOptionNpsCommand);
            OnCloseCommand = new Command(ExecuteCloseCommand);

        }

        async void ExecuteOnOptionNpsCommand(object obj)
        {
            // Only the phone path clears IsOpenNPS; on tablets the flag keeps whatever value it
            // had.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                await Shell.Current.Navigation.PopToRootAsync();
                await Shell.Current.GoToAsync("//nps_ticket");
            }
            else
            {
                await Shell.Current.Navigation.PopToRootAsync();
                await Shell.Current.GoToAsync("//promotions");
                AppMobileSettings.IsOpenNPS = false;
            }
        }
        async void ExecuteCloseCommand(object obj)
        {
            await Shell.Current.Navigation.PopToRootAsync(false);
            await Shell.Current.GoToAsync("//home");
            AppMobileSettings.IsOpenNPS = false;
        }
    }
}
