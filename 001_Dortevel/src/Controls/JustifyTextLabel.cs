using Xamarin.Forms;

namespace Dortevel.Controls
{
    /// <summary>
    /// A label for long rule texts; no renderer in the Android head treats it differently, so it
    /// lays out as a plain Label.
    /// </summary>
    public class JustifyTextLabel : Label
    {
    }
}
