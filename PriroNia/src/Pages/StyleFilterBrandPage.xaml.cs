/*
 * Code-behind that builds this page from its compiled XAML when constructed.
 */
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StyleFilterBrandPage : BasePopupPage
	{
		public StyleFilterBrandPage()
		{
			// Creates the XAML-declared elements; named elements are unset before this call.
			InitializeComponent();
		}
	}
}
