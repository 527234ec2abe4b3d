using Xamarin.Forms;

namespace Dortevel.Controls
{
    /// <summary>
    /// The frame around the bottom tab bar (TabBarView); the Android TabBarFrameRenderer raises
    /// it above the content when HasShadow is set.
    /// </summary>
    public class TabBarFrame : Frame
    {
    }
}
