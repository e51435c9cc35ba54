/*
 * Shows a summary of one market's past activity: how many showrooms were attended, how many photos
 * were taken, and the visits listed newest first. Setup builds all of this from the market plan
 * service for the current BuyerMarket. It runs on Init and again whenever a market plan is added
 * or an existing one is updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvsaVia.OblaDor.Realm;
using PriroNia.Common.Helpers;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;

namespace PriroNia.PageModels
{
    public class MarketPastActivityPageModel : BaseMarketPageModel
    {
         /// <summary>
         /// Kept so that Setup and OnPagePopped can reach the market plan service.
         /// </summary>
         private readonly IDataService dataService;
        private readonly IPhotoAlbumService photoAlbumService;

        private string formattedVisitedShowroomsInfo;
        private string formattedPhotosInfo;
        private List<ShowroomInfo> visitedShowrooms;

        public MarketPastActivityPageModel(
            IDataService dataService,
            IConnectivity connectivityService,
            IExternalLoggingService externalLoggingService,
            IAppServices appServices,
            IAppStateManager appStateManager,
            ICameraService cameraService,
            IAnalyticsService analyticsService,
            IPhotoAlbumService photoAlbumService,
            IUserPreferences userPreferences,
            IInAppReviewService reviewService,
            IStorageManager storageManager) : base(
            appStateManager,
            connectivityService,
            externalLoggingService,
            appServices,
            analyticsService,
            dataService,
            cameraService,
            photoAlbumService,
            userPreferences,
            reviewService,
            storageManager)
        {
            this.dataService = dataService;
            this.photoAlbumService = photoAlbumService;

            // These handlers are removed in OnPagePopped, so a closed page no longer rebuilds.
            var marketPlanService = dataService.GetMarketPlanService();
            marketPlanService.MarketPlanModelAdded += MarketPlanService_MarketPlanModelAdded;
            marketPlanService.ExistingMarketPlanModelUpdated += MarketPlanService_MarketPlanModelChanged;
        }

        /// <summary>
        /// Both handlers rebuild from the page's current BuyerMarket; while that is null, Setup
        /// returns at once.
        /// </summary>
        private void MarketPlanService_MarketPlanModelAdded(object sender, MarketPlanModelAddedEventArgs e)
        {
            Setup(BuyerMarket);
        }

        private void MarketPlanService_MarketPlanModelChanged(object sender, DataUpdatedEventArgs<MarketPlanModel> args)
        {
            Setup(BuyerMarket);
        }

        protected override void OnPagePopped(object sender, EventArgs e)
        {
            base.OnPagePopped(sender, e);

            var marketPlanService = dataService.GetMarketPlanService();
            marketPlanService.MarketPlanModelAdded -= MarketPlanService_MarketPlanModelAdded;
            marketPlanService.ExistingMarketPlanModelUpdated -= MarketPlanService_MarketPlanModelChanged;
        }

        public override string ScreenContext => "past markets page";

        public string FormattedVisitedShowrooms
        {
            get => formattedVisitedShowroomsInfo;
            set
            {
                if (string.Equals(formattedVisitedShowroomsInfo, value, StringComparison.Ordinal))
                {
                    return;
                }

                formattedVisitedShowroomsInfo = value;
                RaisePropertyChanged(nameof(FormattedVisitedShowrooms));
            }
        }

        public string FormattedPhotosInfo
        {
            get => formattedPhotosInfo;
            set
            {
                if (string.Equals(formattedPhotosInfo, value, StringComparison.Ordinal))
                {
                    return;
                }

                formattedPhotosInfo = value;
                RaisePropertyChanged(nameof(FormattedPhotosInfo));
            }
        }

        /// <summary>
        /// Fixed text, with a line break, for a market that has no recorded activity.
        /// </summary>
        public string EmptyMarketActivityText => "We missed you!\nNo information found on this Market Plan.";

        public List<ShowroomInfo> VisitedShowrooms
        {
            get => visitedShowrooms;
            set
            {
                // List equality is by reference, so each new list built by Setup raises
                // PropertyChanged even when the contents are the same.
                if (Equals(VisitedShowrooms, value))
                {
                    return;
                }

                visitedShowrooms = value;
                RaisePropertyChanged(nameof(VisitedShowrooms));
            }
        }

        /// <summary>
        /// Requires both FromDate and ToDate of the market to have values, since .Value is read on
        /// each.
        /// </summary>
        public string MarketDateRange =>
            StringHelper.GetFormattedDateRange(BuyerMarket.Market.FromDate.Value.DateTime, BuyerMarket.Market.ToDate.Value.DateTime);

        public override void Init(object initData)
        {            
            base.Init(initData);
            Setup(BuyerMarket);
        }

        private void Setup(BuyerMarket buyerMarket)
        {
            // Update the counts and VisitedShowrooms
            if (buyerMarket == null)
            {
                return;
            }

            try
            {
                // When called with BuyerMarket itself, as Init and the handlers do, this assigns
                // the same market again.
                BuyerMarket = buyerMarket;

                var marketPlanService = dataService.GetMarketPlanService();
                var attendedShowroomsForMarket = marketPlanService.GetMarketPlans(BuyerMarket.Market.MarketId);
                // Each market plan counts as one attended showroom: 1 gives "1 showroom", 3 gives
                // "3 showrooms", and 0 gives "0 showrooms".
                var visitedShowroomsStr = attendedShowroomsForMarket.Count == 1 ? "showroom" : "showrooms";
                FormattedVisitedShowrooms = $"{attendedShowroomsForMarket.Count} {visitedShowroomsStr}";

                var photosCount = 0;
                var list = new List<ShowroomInfo>();

                // One ShowroomInfo is made per market plan, while photos are summed over every
                // visit of every plan; two plans whose visits hold 2 and 3 photos give "5 photos".
                foreach (var marketPlanModel in attendedShowroomsForMarket)
                {
                    var model = new ShowroomInfo(photoAlbumService, marketPlanModel);
                    list.Add(model);
                    foreach (var item in marketPlanModel.MarketPlan.ShowroomVisits)
                    {
                        photosCount += item.Photos.Count;
                    }
                }

                var photosStr = photosCount == 1 ? "photo" : "photos";
                FormattedPhotosInfo = $"{photosCount} {photosStr}";
                // Newest visit first, by VisitedDate.
                VisitedShowrooms = list.OrderByDescending(x => x.VisitedDate).ToList();
                // Each successful rebuild, including ones triggered by plan events, also records a
                // market info screen event.
                AnalyticsService.TrackScreenMarketInfo(ScreenContext, BuyerMarket);
            }
            catch (Exception ex)
            {
                // Any failure is passed to RecordHandleException; properties set before the
                // failure keep the values they were given.
                RecordHandleException(ex);
            }
        }
    }
}
