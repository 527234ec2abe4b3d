/*
 * Routing effect whose platform implementation is resolved through the id
 * "Dortevel.BorderlessEditorEffect".
 */
using Xamarin.Forms;

namespace Dortevel.Effects
{
	public class BorderlessEditorEffect : RoutingEffect
	{
		public BorderlessEditorEffect()
			: base("Dortevel.BorderlessEditorEffect")
		{
		}
	}
}
