/*
 * Builds the map page from compiled XAML and registers its map view with the app state manager
 * from the FreshMvvm container.
 */
using FreshMvvm;
using PriroNia.Controls.MapView;
using PriroNia.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPage : BaseContentPage
    {
        public MapPage()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates meridianMapView; any earlier, the
            // manager would receive null.
            FreshIOC.Container.Resolve<IAppStateManager>().MapControl = meridianMapView;
        }
    }
}
