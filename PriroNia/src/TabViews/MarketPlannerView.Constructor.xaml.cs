/*
 * Constructs this view part by running InitializeComponent, which loads its XAML compiled at build
 * time.
 */
using Xamarin.Forms.Xaml;

namespace PriroNia.TabViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MarketPlannerView
	{
		public MarketPlannerView()
		{
			InitializeComponent();
		}
	}
}
