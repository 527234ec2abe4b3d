/*
 * Routing effect resolved by its id that reuses the padding effect's EffectOn enum, so SafeAreOn
 * defaults to Top.
 */
using Xamarin.Forms;

namespace Dortevel.Effects
{
	public class SafeAreaMarginEffect : RoutingEffect
	{
		public SafeAreaMarginEffect()
			: base("Dortevel.SafeAreaMarginEffect")
		{
		}

		public SafeAreaPaddingEffect.EffectOn SafeAreOn { get; set; }
	}
}
