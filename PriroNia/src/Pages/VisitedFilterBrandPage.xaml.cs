/*
 * Code-behind that only loads this page's compiled XAML layout and adds no logic beyond its base
 * class.
 */
using PriroNia.Controls.Gestures;
using PriroNia.Models;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VisitedFilterBrandPage : BasePopupPage
	{
		public VisitedFilterBrandPage()
		{
			// Builds the XAML-declared controls; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
