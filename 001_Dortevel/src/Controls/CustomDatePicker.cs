/*
 * Extends the date picker with bindable placeholder text, a placeholder colour and a two-way
 * Selected flag, plus two action hooks. The static constructor registers the three bindable
 * properties, and each property wrapper reads and writes its value through GetValue and SetValue.
 */
using System;
using Xamanimation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dortevel.Controls
{
	public partial class CustomDatePicker : DatePicker
	{
		public CustomDatePicker()
		{
		}

		public string PlaceHolder
		{
			get { return (string)GetValue(PlaceHolderProperty); }
			set { SetValue(PlaceHolderProperty, value); }
		}

		public Color PlaceHolderColor
		{
			get { return (Color)GetValue(PlaceHolderColorProperty); }
			set { SetValue(PlaceHolderColorProperty, value); }
		}

		public bool Selected
		{
			get { return (bool)GetValue(SelectedProperty); }
			set { SetValue(SelectedProperty, value); }
		}

		public Action ControlOpened { get; set; }

		public Action ControlMustOpened { get; set; }

		static CustomDatePicker()
		{
			// Placeholder text defaults to an empty string and its colour to light gray, and both
			// flow one way from the binding source.
			PlaceHolderProperty = BindableProperty.Create(nameof(PlaceHolder), typeof(string), typeof(CustomDatePicker), string.Empty, BindingMode.OneWay);
			PlaceHolderColorProperty = BindableProperty.Create(nameof(PlaceHolderColor), typeof(Color), typeof(CustomDatePicker), Color.LightGray, BindingMode.OneWay);


			// Selected binds two-way, so the control can push its state back to the source, and
			// each change goes through ImageSourcePropertyChanged.
			SelectedProperty = BindableProperty.Create(nameof(Selected), typeof(bool), typeof(CustomDatePicker), false, BindingMode.TwoWay, null, ImageSourcePropertyChanged);
		}

		private static void ImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var entry = (CustomDatePicker)bindable;
			// Convert.ToBoolean turns a null new value into false before it is written back.
			entry.Selected = Convert.ToBoolean(newValue);
		}
	}
}
