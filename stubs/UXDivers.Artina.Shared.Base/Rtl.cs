// Stand-in for the NuGet package UXDivers.Artina.Shared.Base (not served here): only the members the app uses.
using Xamarin.Forms;

namespace UXDivers.Artina.Shared
{
    /// <summary>How a page is laid out when the device language is right-to-left.</summary>
    public enum RtlMirrorBehavior
    {
        All,
        Mirror,
        Ignore
    }

    /// <summary>Attached right-to-left settings; the mirroring itself is the device renderer's work.</summary>
    public static class Rtl
    {
        public static readonly BindableProperty MirrorBehaviorProperty =
            BindableProperty.CreateAttached("MirrorBehavior", typeof(RtlMirrorBehavior), typeof(Rtl), RtlMirrorBehavior.All);

        public static RtlMirrorBehavior GetMirrorBehavior(BindableObject view) => (RtlMirrorBehavior)view.GetValue(MirrorBehaviorProperty);

        public static void SetMirrorBehavior(BindableObject view, RtlMirrorBehavior value) => view.SetValue(MirrorBehaviorProperty, value);
    }
}
