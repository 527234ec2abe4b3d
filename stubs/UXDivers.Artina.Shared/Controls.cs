// Stand-in for the NuGet package UXDivers.Artina.Shared (not served here): only the members the app uses.
using Xamarin.Forms;

namespace UXDivers.Artina.Shared
{
    /// <summary>Grial's button: a Forms Button that its styles target.</summary>
    public class Button : Xamarin.Forms.Button
    {
    }

    /// <summary>Grial's round avatar image; the clipping is the device renderer's work.</summary>
    public class CircleImage : Image
    {
    }

    /// <summary>Attached Entry settings (the border colour is drawn by the device renderer).</summary>
    public static class EntryProperties
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.CreateAttached("BorderColor", typeof(Color), typeof(EntryProperties), Color.Default);

        public static Color GetBorderColor(BindableObject view) => (Color)view.GetValue(BorderColorProperty);

        public static void SetBorderColor(BindableObject view, Color value) => view.SetValue(BorderColorProperty, value);
    }
}
