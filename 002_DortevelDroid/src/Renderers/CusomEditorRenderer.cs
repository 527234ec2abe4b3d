/*
 * Registers a renderer for every Forms Editor that removes the native background so the text box
 * draws transparent, and copies the element's placeholder text and color into the Android hint.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Dortevel.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Editor), typeof(CusomEditorRenderer))]
namespace Dortevel.Droid.Renderers
{
    public class CusomEditorRenderer : EditorRenderer
    {
        public CusomEditorRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // Clearing the background drawable drops the platform's default background before
                // the transparent fill is applied.
                Control.Background = null;
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent);

                if (Element == null)
                    return;

                var element = Element;

                Control.Hint = element.Placeholder;
                Control.SetHintTextColor(element.PlaceholderColor.ToAndroid());
            }
        }
    }
}
