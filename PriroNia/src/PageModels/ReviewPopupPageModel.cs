/*
 * Backs the popup that asks for an app review. Its one command closes the popup, updates the
 * per-year prompt count kept in user preferences, and then asks the in-app review service to show
 * its review request.
 */
using System;
using System.Threading.Tasks;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Extensions;
using PriroNia.Interfaces;
using PriroNia.Common.Interfaces;
using Xamarin.CommunityToolkit.ObjectModel;
namespace PriroNia.PageModels
{
    public class ReviewPopupPageModel : BasePopupPageModel
    {
        AsyncCommand reviewCommand;
        public AsyncCommand ReviewCommand
        {
            get => reviewCommand;
            set
            {
                if (Equals(reviewCommand, value))
                {
                    return;
                }

                reviewCommand = value;
                RaisePropertyChanged(nameof(ReviewCommand));
            }
        }

        public ReviewPopupPageModel(IAppStateManager appStateManager, IExternalLoggingService externalLoggingService, IConnectivity connectivityService, IAppServices appServices, IAnalyticsService analyticsService, IDataService dataService, IUserPreferences userPreferences, IInAppReviewService reviewService, IStorageManager storageManager)
            : base(appStateManager, externalLoggingService, connectivityService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
            // Created once here; the setter raises a change only when a different command instance
            // is assigned.
            ReviewCommand = new AsyncCommand(OpenInAppReview);
        }

        private async Task OpenInAppReview()
        {
            // The popup is popped first, so the review request is made only after it has closed.
            await CoreMethods.PopPopupPageModel();
            // Compares calendar years only, in UTC. A stored prompt from an earlier year restarts
            // the count at 1 and stamps the current time. A later prompt in the same year only
            // raises the count, for example from 1 to 2, so the stored date stays at the first
            // prompt of that year.
            if (DateTime.UtcNow.Year != UserPreferences.ReviewPromptDateTimeUtc.Year)
            {
                UserPreferences.ReviewPromptDateTimeUtc = DateTime.UtcNow;
                UserPreferences.ReviewPromptCountPerYear = 1;
            }
            else
            {
                UserPreferences.ReviewPromptCountPerYear = UserPreferences.ReviewPromptCountPerYear + 1;
            }
            // Called after the counters are stored, on both branches.
            ReviewService.RequestReview();
        }

        public override string ScreenContext => "request review page";
    }
}
