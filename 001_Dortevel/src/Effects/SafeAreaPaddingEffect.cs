/*
 * Routing effect resolved by its id, where SafeAreOn chooses Top, Bottom or Both and defaults to
 * Top, the enum's zero value.
 */
using Xamarin.Forms;

namespace Dortevel.Effects
{
	public class SafeAreaPaddingEffect : RoutingEffect
	{
		public SafeAreaPaddingEffect()
			: base("Dortevel.SafeAreaPaddingEffect")
		{
		}

		public EffectOn SafeAreOn { get; set; }

		public enum EffectOn
		{
			Top,
			Bottom,
			Both
		}
	}
}
