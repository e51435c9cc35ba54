/*
 * Defines a page deriving from BasePopupPage whose constructor only loads its compiled XAML
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanCompletePopupPage : BasePopupPage
	{
		public ScanCompletePopupPage()
		{
			InitializeComponent();
		}
	}
}
