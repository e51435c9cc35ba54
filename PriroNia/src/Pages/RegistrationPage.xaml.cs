/*
 * Page whose layout is defined in XAML, compiled ahead of time and built on construction.
 */
using PriroNia.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RegistrationPage : BaseContentPage
	{
		public RegistrationPage()
		{
			InitializeComponent();
		}
	}
}
