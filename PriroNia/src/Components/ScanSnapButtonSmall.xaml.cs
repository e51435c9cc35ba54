/*
 * A small view that exposes a bindable command property, so a parent page can bind an ICommand to
 * it; its layout comes from the compiled XAML loaded in the constructor.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ScanSnapButtonSmall : ContentView
	{
		/// <summary>
		/// The TwoWay default means a value set on the control also flows back to the bound source.
		/// </summary>
		public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create(
			propertyName: "TappedCommand",
			returnType: typeof(ICommand),
			declaringType: typeof(ScanSnapButtonSmall),
			defaultValue: default(ICommand),
			defaultBindingMode: BindingMode.TwoWay
		);

		public ICommand TappedCommand
		{
			get { return (ICommand)GetValue(TappedCommandProperty); }
			set
			{
				// Skips SetValue and the notification when the same command is assigned again.
				if (Equals(TappedCommand, value)) return;
				SetValue(TappedCommandProperty, value);
				OnPropertyChanged();
			}
		}

		public ScanSnapButtonSmall()
		{
			InitializeComponent();
		}
	}
}
