/*
 * Backs the floor-map screen by handing almost all of its work to a BaseMapPresentationModel that
 * it creates in Init. The bound commands, the enabled flag and the Meridian identifiers are read
 * straight from that model, so they can only be used after Init has run. Init builds the model
 * from the buyer market and the screen context, then passes it the optional MapRequest. Each time
 * the view appears, the model is asked to re-check the map status.
 */
using PriroNia.Common.Interfaces;
using PriroNia.Controls.MapView;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Interfaces;
using PriroNia.Models;
using MvvmHelpers.Commands;
using System;

namespace PriroNia.ViewModels
{
    public class MapViewModel : BaseMarketViewModel
    {
        private readonly IMeridianHelper meridianHelper;
        /// <summary>
        /// Null until Init runs. Every pass-through property below dereferences it, so reading one
        /// earlier throws NullReferenceException.
        /// </summary>
        private BaseMapPresentationModel mapPresentationModel;

        public AsyncCommand<PlacemarkClickEventArgs> PlacemarkClickedCommand => mapPresentationModel.PlacemarkClickedCommand;

        public AsyncCommand MapPickerClickedCommand => mapPresentationModel.MapPickerClickedCommand;

        public bool IsMapViewEnabled => mapPresentationModel.IsMapViewEnabled;

        public string MeridianLocationID => mapPresentationModel.MeridianLocationID;

        public string MeridianFloorID => mapPresentationModel.MeridianFloorID;

        public string MeridianShowRoom => mapPresentationModel.MeridianShowRoom;

        public string MeridianFloorMapID => mapPresentationModel.MeridianFloorMapID;

        public override string ScreenContext => "floor maps view";

        /// <summary>
        /// The base class gets its showroom service from dataService.GetShowroomService() rather
        /// than from a separate constructor parameter.
        /// </summary>
        public MapViewModel(IExternalLoggingService externalLoggingService,
                            IDataService dataService,
                            IAppStateManager appStateManager,
                            IConnectivity connectivityService,
                            IAnalyticsService analyticsService,
                            ICameraService cameraService,
                            IPhotoAlbumService photoAlbumService,
                            IHapticsHelper hapticsHelper,
                            IMeridianHelper meridianHelper,
                            IUserPreferences userPreferences,
                            IInAppReviewService reviewService)
                            : base(
                                  appStateManager,
                                  connectivityService,
                                  analyticsService,
                                  cameraService,
                                  photoAlbumService,
                                  dataService,
                                  dataService.GetShowroomService(),
                                  hapticsHelper,
                                  externalLoggingService,
                                  userPreferences,
                                  reviewService)
        {
            this.meridianHelper = meridianHelper;
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // Built after base.Init, and it captures whatever BuyerMarket value is current at that
            // moment.
            this.mapPresentationModel = new BaseMapPresentationModel(this, this.BuyerMarket, ScreenContext, meridianHelper);

            // The as cast gives null when initData is absent or of another type, and that null is
            // what the model's Init receives.
            var mapRequest = initData as MapRequest;
            this.mapPresentationModel.Init(mapRequest);
        }

        /// <summary>
        /// This is async void, so the caller cannot await the status check or observe its failures.
        /// The base hook runs before the check.
        /// </summary>
        protected override async void ViewHasAppeared()
        {
            base.ViewHasAppeared();

            await this.mapPresentationModel.EnsureMapStatus();
        }
    }
}
