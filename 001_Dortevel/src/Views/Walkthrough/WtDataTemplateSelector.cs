/*
 * Chooses a walkthrough page template per item by its WtModel ID: IDs 0 through 4 map to Wt1
 * through Wt5 in order.
 */
using Xamarin.Forms;

namespace Dortevel.Views.Walkthrough
{
    public class WtDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Wt1DataTemplate { get; set; }
		public DataTemplate Wt2DataTemplate { get; set; }
		public DataTemplate Wt3DataTemplate { get; set; }
		public DataTemplate Wt4DataTemplate { get; set; }
		public DataTemplate Wt5DataTemplate { get; set; }


		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			var viewTypeItem = item as WtModel;   

			// Items that are not WtModel become null through the cast and skip the switch; IDs
			// outside 0 to 4 also fall through to null.
			if (viewTypeItem is WtModel )
            {
				switch (viewTypeItem.ID)
				{
					case 0:
						return Wt1DataTemplate;
					case 1:
						return Wt2DataTemplate;
					case 2:
						return Wt3DataTemplate;
					case 3:
						return Wt4DataTemplate;
					case 4:
						return Wt5DataTemplate;
				}
            }
            return null;
		}
	}
}
