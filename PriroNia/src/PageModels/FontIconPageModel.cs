/*
 * Holds the single glyph shown on the font icon detail page. It is filled from the navigation data
 * that FontIconsPageModel passes when a list item is tapped.
 */
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Interfaces;

namespace PriroNia.PageModels
{
    public class FontIconPageModel : BasePageModel
    {
        FontIconDisplay fontIconDisplay;
        public FontIconDisplay FontIconDisplay
        {
            get => fontIconDisplay;
            private set
            {
                if (object.Equals(fontIconDisplay, value))
                {
                    return;
                }

                fontIconDisplay = value;

                RaisePropertyChanged();
            }
        }

        public FontIconPageModel(IAppStateManager appStateManager, IConnectivity connectivityService, IExternalLoggingService externalLoggingService, IAppServices appServices, IAnalyticsService analyticsService, IDataService dataService, IUserPreferences userPreferences, IInAppReviewService reviewService, IStorageManager storageManager) : base(appStateManager, connectivityService, externalLoggingService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
        }

        public override string ScreenContext => "font icon page";

        public override void Init(object initData)
        {
            base.Init(initData);

            // The cast yields null for anything that is not a FontIconDisplay, leaving the page
            // with nothing to show; the setter is private, so only Init assigns it.
            this.FontIconDisplay = initData as FontIconDisplay;
        }
    }
}
