using Xamarin.Forms.Xaml;

namespace PriroNia.Pages;

[XamlFilePath("Pages/ShowroomDetailsPage.xaml")]
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ShowroomDetailsPage : BaseContentPage
{
	/// <summary>
	/// Xaml-compiled page; controls exist only after InitializeComponent runs.
	/// </summary>
	public ShowroomDetailsPage()
	{
		// Must run before any named XAML element is accessed.
		InitializeComponent();
	}
}
