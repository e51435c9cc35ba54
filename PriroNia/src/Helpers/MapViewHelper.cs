/*
 * Prepares the map feature. It asks for while-in-use location permission and decides whether to
 * use a simulated user location. Both public entry points run the same permission request and
 * simulation decision. They store the decision in the shared app state manager, so later calls
 * reuse it without asking again. TryNavigateToMapView then runs an optional caller task and pushes
 * MapPageModel with a MapRequest that carries the decision.
 */
using System.Threading.Tasks;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Services;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.PageModels;
using Xamarin.Essentials;

namespace PriroNia.Helpers
{
    public class MapViewHelper : BaseService, IMapViewHelper
    {
        private readonly IAppStateManager appStateManager;
        private readonly IAppDynamicSettingsService appDynamicSettingsService;

        public MapViewHelper(IExternalLoggingService externalLoggingService, IAppStateManager appStateManager,
            IAppDynamicSettingsService appDynamicSettingsService) : base(externalLoggingService)
        {
            this.appStateManager = appStateManager;
            this.appDynamicSettingsService = appDynamicSettingsService;
        }


        /// <summary>
        /// Returns the same flag it stores, so callers can act on it without reading the app state
        /// manager.
        /// </summary>
        public async Task<bool> SetupMapView(FreshMvvm.IPageModelCoreMethods coreMethods)
        {
            await LocationPermissionAuthorizationAsync();

            var shouldUseSimulatedLocation = await RequestSimulatedLocationForMaps(coreMethods);
            appStateManager.SimulateUserLocation = shouldUseSimulatedLocation;

            return shouldUseSimulatedLocation;
        }

        public async Task TryNavigateToMapView(FreshMvvm.IPageModelCoreMethods coreMethods,
            BuyerMarket buyerMarket,
            MapRequestAction action,
            EvsaVia.OblaDor.Realm.Showroom showroom = null,
            System.Func<Task> preNavigationTask = null)
        {
            await LocationPermissionAuthorizationAsync();

            var useSimulatedLocation = await RequestSimulatedLocationForMaps(coreMethods);
            appStateManager.SimulateUserLocation = useSimulatedLocation;

            // The caller's task runs after the permission and simulation steps but before the
            // push.
            if (preNavigationTask != null)
            {
                await preNavigationTask();
            }

            await coreMethods.PushPageModel<MapPageModel>(
                new MapRequest(buyerMarket, showroom, action, useSimulatedLocation), modal: false);
        }

        /// <summary>
        /// The permission result is not inspected, so both callers go on whether access is granted
        /// or denied.
        /// </summary>
        private async Task LocationPermissionAuthorizationAsync()
        {
            if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted)
                await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
        }

        private async Task<bool> RequestSimulatedLocationForMaps(FreshMvvm.IPageModelCoreMethods coreMethods)
        {
            // A stored answer, true or false, skips both the menu flag check and the dialog. Since
            // both callers store the result, the user is asked at most once.
            if (appStateManager.SimulateUserLocation.HasValue)
            {
                return appStateManager.SimulateUserLocation.Value;
            }

            // Without MenuOptionsFlag the result is false and no dialog appears. With it, the
            // result is the user's choice: true for SIMULATE, false for NO.
            return appDynamicSettingsService.MenuOptionsFlag &&
                   await coreMethods.DisplayAlert("Use Simulated Location if Meridan Maps has one?",
                       "You must restart application to undo this.",
                       "SIMULATE",
                       "NO");
        }
    }
}
