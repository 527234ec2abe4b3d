/*
 * Declares the placeholder, placeholder colour and selected bindable property fields of
 * CustomDatePicker.
 */
using Xamarin.Forms;

namespace Dortevel.Controls
{
    public partial class CustomDatePicker
    {
        public static readonly BindableProperty PlaceHolderProperty;
        public static readonly BindableProperty PlaceHolderColorProperty;
        public static readonly BindableProperty SelectedProperty;
    }
}
