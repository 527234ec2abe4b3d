/*
 * Builds the page's XAML-defined controls, then binds them to a newly created
 * GameSelectorViewModel instance.
 */
using Xamarin.Forms;

using Dortevel.ViewModels.Games;
using Dortevel.Views.Base;

namespace Dortevel.Views.Games
{
	public partial class GameSelectorPage : BasePage
	{
		public GameSelectorPage() : base(true)
        {
            InitializeComponent();

            BindingContext = new GameSelectorViewModel();
        }
    }
}
