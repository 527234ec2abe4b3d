/*
 * Routing effect that the platform resolves by the id "Dortevel.FocusEffect".
 */
using Xamarin.Forms;

namespace Dortevel.Effects
{
	public class FocusEffect : RoutingEffect
	{
		public FocusEffect()
			: base("Dortevel.FocusEffect")
		{
		}
	}
}
