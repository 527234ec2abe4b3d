/*
 * Subclasses Entry without adding any members, so it behaves like a plain Entry.
 */
using Xamarin.Forms;

namespace Dortevel.Controls
{
	public class CustomEntry : Entry
	{
		public CustomEntry()
		{

		}
	}
}
