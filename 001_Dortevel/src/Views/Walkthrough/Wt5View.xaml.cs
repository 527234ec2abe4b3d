/*
 * Xamarin.Forms walkthrough view that exposes one bindable ICommand, which a hosting page sets or
 * binds.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Walkthrough
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Wt5View : ContentView
	{
		/// <summary>
		/// Defaults to null, and one-way binding means the view takes the command from its source
		/// but never writes it back.
		/// </summary>
		public static readonly BindableProperty OnRegisterCommandProperty =
			BindableProperty.Create(
				nameof(OnRegisterCommand),
				typeof(ICommand),
				typeof(Wt5View),
				null,
				BindingMode.OneWay);

		public Wt5View()
		{
			InitializeComponent();
		}

		public ICommand OnRegisterCommand
		{
			get => (ICommand)GetValue(OnRegisterCommandProperty);
			set => SetValue(OnRegisterCommandProperty, value);
		}
	}
}
