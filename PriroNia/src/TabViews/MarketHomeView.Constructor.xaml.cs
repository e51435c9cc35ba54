/*
 * Builds the market home view from its XAML, adds a shadow on every platform except Android, and
 * keeps SelectedCarouselItem in step with the carousel's current selection.
 */
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using Velviza.Analytics;
using Velviza.Logging;
using PriroNia.Controls;
using PriroNia.DataStorage;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.Services;
using PriroNia.Vendors.Plugins;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Velviza.CodeGeneration;
using MongoDB.Bson;

namespace PriroNia.TabViews
{
    /// <summary>
    /// View for the market home page and location information
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketHomeView : LifecycleContentView
    {
        
        
        /// <summary>
        /// Parameterless constructor.
        /// </summary>
        public MarketHomeView()
        {
            // This must run first, because CarouselColleciton is created by the XAML and would be
            // null before this call.
            InitializeComponent();
            
            // On Android, GlobalShadow is left at whatever value it already had.
            if (Device.RuntimePlatform != Device.Android) 
                GlobalShadow = new Shadow() {Distance = 4, Opacity = 0.6};
            
            CarouselColleciton.ItemSelected += (sender, args) =>
            {
                // Only the first selected item is kept, and an empty selection gives
                // FirstOrDefault's default value.
                SelectedCarouselItem = (MarketPlanModel) args.CurrentSelection.FirstOrDefault();
            };
        }

    }
}
