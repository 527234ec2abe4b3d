/*
 * Shows a CustomDatePicker as a non-editable EditText that opens a spinner-style date dialog on
 * click or focus, or when the element raises ControlMustOpened. If the element has a ControlOpened
 * callback, click and focus invoke that callback instead of opening the dialog. A picked date is
 * written back to Element.Date and shown as dd/MM/yyyy, and element property changes also refresh
 * the text and color.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Dortevel.Controls;
using Dortevel.Droid.Renderers;
using Java.Util;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AWidget = Android.Widget;

[assembly: ExportRenderer(typeof(CustomDatePicker), typeof(CustomDatePickerRenderer))]
namespace Dortevel.Droid.Renderers
{
	public class CustomDatePickerRenderer : ViewRenderer<CustomDatePicker, AWidget.EditText>
	{
        private DatePickerDialog _dialog;
		/// <summary>
		/// Set once ControlMustOpened opens a dialog, so repeated events don't open more;
		/// ShowDatePicker clears it before invoking ControlOpened.
		/// </summary>
		private bool displayed;
		public CustomDatePickerRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<CustomDatePicker> e)
        {
            base.OnElementChanged(e);
            SetNativeControl(new AWidget.EditText(Context));
            if (Control == default(AWidget.EditText) || e.NewElement == default(CustomDatePicker))
                return;
            var picker = Element;
			Control.Click += OnPickerClick;
			Control.Text = Element.Date.ToString(Element.Format);
			Control.SetTextColor(Element.TextColor.ToAndroid());
            // Clearing the key listener stops typed input, so the text changes only through code.
            Control.KeyListener = null;
			Control.FocusChange += OnPickerFocusChange;
            Control.Enabled = Element.IsEnabled;
			// When FontFamily contains '#', the part before it is the asset path, e.g.
			// "Fonts/A.ttf#A" loads "Fonts/A.ttf".
			if (Element.FontFamily != null && Element.FontFamily.IndexOf("#") >= 0)
				Control.SetTypeface(Typeface.CreateFromAsset(Context.Assets, Element.FontFamily.Substring(0, Element.FontFamily.IndexOf("#"))), TypefaceStyle.Normal);
            Element.ControlMustOpened += Element_ControlMustOpened;
            // A non-blank placeholder replaces the formatted date written just above.
            if (picker != null && !string.IsNullOrWhiteSpace(picker.PlaceHolder))
			{
				Control.Text = picker.PlaceHolder;
            }
            Control.TextChanged += (sender, pars) =>
            {
                var text = pars.Text.ToString();
                if (text == picker.PlaceHolder)
                    picker.Selected = true;
                
            };
        }
		void Element_ControlMustOpened()
        {
			if (displayed == true)
				return;
			displayed = true;
			// DateTime months run 1 to 12 while the Android dialog expects 0 to 11, so month 3 is
			// passed as 2.
			CreateDatePickerDialog(Element.Date.Year, Element.Date.Month - 1, Element.Date.Day);
            _dialog.Show();
        }


        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // When Format equals the placeholder, the placeholder is shown and the later branches
            // are skipped.
            if (e.PropertyName == DatePicker.DateProperty.PropertyName ||
                e.PropertyName == DatePicker.FormatProperty.PropertyName)
            {
                var view = Element;
                if (Element.Format == view.PlaceHolder)
                {
                    Control.Text = view.PlaceHolder;
                    return;
                }
            }

            if (e.PropertyName == DatePicker.DateProperty.PropertyName)
            {
                var view = Element;
                if (view != default)
                    Control.Text = view.Date.ToString("dd/MM/yyyy");
            }

            if (e.PropertyName == CustomDatePicker.PlaceHolderColorProperty.PropertyName ||
                e.PropertyName == DatePicker.FormatProperty.PropertyName)
            {
                var view = Element;
                // Reapplies TextColor, not a placeholder color, whenever the placeholder color or
                // the format changes.
                Control.SetTextColor(view.TextColor.ToAndroid());
            }

        }
        void OnPickerFocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
                ShowDatePicker();
        }

		protected override void Dispose(bool disposing)
		{
			if (Control != default)
			{
				Control.Click -= OnPickerClick;
				Control.FocusChange -= OnPickerFocusChange;

				if (_dialog != null)
				{
					_dialog.Hide();
					_dialog.Dispose();
					_dialog = null;
				}
			}

			base.Dispose(disposing);
		}
		void OnPickerClick(object sender, EventArgs e)
        {
            ShowDatePicker();
        }

        void SetDate(DateTime date)
        {
            Control.Text = date.ToString("dd/MM/yyyy");
            Element.Date = date;
            Element.Selected = true;
            // Detaching the focus handler means later focus no longer reopens the dialog; clicks
            // still do.
            Control.FocusChange -= OnPickerFocusChange;
        }

        void ShowDatePicker()
        {
            // With a ControlOpened callback present, the element decides what happens; displayed
            // is cleared so the next ControlMustOpened can open a dialog.
            if (Element.ControlOpened != default)
            {
                displayed = false;
                Element.ControlOpened?.Invoke();
                return;
            }
            CreateDatePickerDialog(Element.Date.Year, Element.Date.Month - 1, Element.Date.Day);
            _dialog.Show();
        }

        void CreateDatePickerDialog(int year, int month, int day)
        {
            var view = Element;

                // On a date set, the callback stores the date, clears both the Forms focus state
                // and native focus, and drops the dialog reference.
                _dialog = new DatePickerDialog(Context, Resource.Style.CustomDatePickerTheme, (o, e) =>
                {
                    view.Date = e.Date;
                    ((IElementController)view).SetValueFromRenderer(VisualElement.IsFocusedProperty, false);
                    Control.ClearFocus();
                    _dialog = null;
                }, year, month, day);
            
            DateTime MinimunAge = DateTime.Today.AddYears(-13);

            // Java.Util.Date's legacy constructor takes years since 1900 and a zero-based month,
            // hence both offsets; Time gives the epoch milliseconds that MaxDate expects, so the
            // newest selectable date is 13 years before today.
            _dialog.DatePicker.MaxDate = new Java.Util.Date(MinimunAge.Year - 1900, MinimunAge.Month - 1, MinimunAge.Day).Time;
            _dialog.DatePicker.CalendarViewShown = false;
            _dialog.DatePicker.SpinnersShown = true;
            // The dialog can't be dismissed by back or an outside touch, only through its buttons.
            _dialog.SetCancelable(false);
            // The button handler reads the spinner's current date and passes it to SetDate.
            _dialog.SetButton("Completado", (sender, e) => { SetDate(_dialog.DatePicker.DateTime); });
        }
    }
}
