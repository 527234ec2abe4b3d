/*
 * Routing effect whose platform code is found by the given id, carrying a font-size range that
 * defaults to 1–15 Sp.
 */
using Xamarin.Forms;

namespace Dortevel.Effects
{
	public class AdjustWidthLabelEffect : RoutingEffect
	{
		public double MinFontSize { get; set; } = 1;
		public double MaxFontSize { get; set; } = 15;
		public Unit UnitFontSize { get; set; } = Unit.Sp;

		public AdjustWidthLabelEffect()
			: base("Dortevel.AdjustWidthLabelEffect")
		{
		}
	}
}
