/*
 * Holds a MiDortevelLevel value passed in at construction and exposes it as a bindable property
 * that notifies on change.
 */
using Dortevel.Enums;
using Dortevel.ViewModels.Base;

namespace Dortevel.ViewModels
{
    public class LevelChangeViewModel : BaseViewModel
    {
        private MiDortevelLevel _userState;

        public LevelChangeViewModel(MiDortevelLevel userState)
        {
            UserState = userState;
        }

        public MiDortevelLevel UserState
        {
            get { return _userState; }
            set { SetProperty(ref _userState, value); }
        }
    }
}
