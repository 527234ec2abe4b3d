/*
 * Routing effect resolved by its id, carrying a TextAlignment whose default is Start.
 */
using Xamarin.Forms;

namespace Dortevel.Effects
{
	public class TextAlignEntryEffect : RoutingEffect
	{
		public TextAlignEntryEffect()
			: base("Dortevel.TextAlignEntryEffect")
		{
		}

		public TextAlignment Alignment { get; set; }
	}
}
