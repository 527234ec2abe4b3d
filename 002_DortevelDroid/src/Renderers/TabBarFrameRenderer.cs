/*
 * Android renderer registered for TabBarFrame that raises a frame with HasShadow set on the Z
 * axis, so the platform draws an elevation shadow under it.
 */
using Dortevel.Controls;
using Dortevel.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TabBarFrame), typeof(TabBarFrameRenderer))]
namespace Dortevel.Droid.Renderers
{
    public class TabBarFrameRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
    {
        public TabBarFrameRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);
            var frame = Element as TabBarFrame;
            if (frame != null && frame.HasShadow)
            {
                // Android Z is elevation plus translationZ, so with TranslationZ zeroed, SetZ(30f)
                // leaves the final Z at 30.
                Elevation = 30;
                TranslationZ = 0;
                SetZ(30f);
            }
        }
    }
}
