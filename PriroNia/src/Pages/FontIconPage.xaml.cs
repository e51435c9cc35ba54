/*
 * Xamarin.Forms page whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FontIconPage : ContentPage
	{
		public FontIconPage()
		{
			// Builds the XAML-declared elements; without it the page stays empty.
			InitializeComponent();
		}
	}
}
