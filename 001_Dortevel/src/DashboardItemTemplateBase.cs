using Xamarin.Forms;

namespace Dortevel
{
    /// <summary>
    /// Base of the dashboard tile views. The tile shows its item's background image or its
    /// background colour, as these switches say, and draws its title in TextColor.
    /// </summary>
    public class DashboardItemTemplateBase : ContentView
    {
        public static readonly BindableProperty ShowBackgroundImageProperty =
            BindableProperty.Create(nameof(ShowBackgroundImage), typeof(bool), typeof(DashboardItemTemplateBase), true);

        public static readonly BindableProperty ShowBackgroundColorProperty =
            BindableProperty.Create(nameof(ShowBackgroundColor), typeof(bool), typeof(DashboardItemTemplateBase), false);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(DashboardItemTemplateBase), Color.White);

        public bool ShowBackgroundImage
        {
            get => (bool)GetValue(ShowBackgroundImageProperty);
            set => SetValue(ShowBackgroundImageProperty, value);
        }

        public bool ShowBackgroundColor
        {
            get => (bool)GetValue(ShowBackgroundColorProperty);
            set => SetValue(ShowBackgroundColorProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }
    }
}
