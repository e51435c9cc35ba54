/*
 * Configures the shared brand filter page for the Velviza pill; beyond the base filtering
 * behaviour it only sets its two names and the action button state.
 */
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Interfaces;

namespace PriroNia.PageModels
{
    /// <summary>
    /// Brand filter page using the base filtering behaviour, labelled "Velviza" in the filter pill.
    /// </summary>
    class VelvizaFilterBrandPageModel : BaseFilterBrandPageModel
    {
        public VelvizaFilterBrandPageModel(IFilteringHelperService filteringHelperService, IAppStateManager appStateManager, IExternalLoggingService externalLoggingService, IConnectivity connectivityService, IAppServices appServices, IAnalyticsService analyticsService, IDataService dataService, IUserPreferences userPreferences, IInAppReviewService reviewService, IStorageManager storageManager) : base(filteringHelperService, appStateManager, externalLoggingService, connectivityService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
            // The action button is enabled from construction, before any filter has been chosen.
            SetActionButtonEnabledState(true);
        }

        public override string FilterPillName => "Velviza";

        public override string ScreenContext => "velviza filter brand page";
    }
}
