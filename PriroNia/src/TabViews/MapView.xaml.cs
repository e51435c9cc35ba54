/*
 * Map tab code-behind that builds its XAML, then gives its map control to the app state manager
 * resolved from FreshIOC.
 */
using PriroNia.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FreshMvvm;
using PriroNia.TabViews;

namespace PriroNia.TabViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MapView
	{
		public MapView()
		{
			InitializeComponent();
			// Runs after InitializeComponent, which creates meridianMapView.
			FreshIOC.Container.Resolve<IAppStateManager>().MapControl = meridianMapView;
		}
	}
}
