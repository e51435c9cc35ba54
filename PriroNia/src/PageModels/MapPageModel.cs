/*
 * Hosts the floor-map screen by handing nearly all of its work to a BaseMapPresentationModel that
 * Init builds. The commands, enabled flag, Meridian identifiers and map action the page binds to
 * are all read straight from that presentation model, so none of them can be used before Init has
 * run. Init gives the presentation model this page, the market, the screen context and the
 * Meridian helper, then passes on the MapRequest from the navigation data. Each time the view
 * appears, the page asks it to re-check the map status.
 */
using System;
using PriroNia.Common;
using PriroNia.Common.Interfaces;
using PriroNia.Controls.MapView;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.Pages;
using MvvmHelpers.Commands;
using Xamarin.Forms;

namespace PriroNia.PageModels
{
    public class MapPageModel : BaseMarketPageModel
    {
        /// <summary>
        /// Kept only so Init can pass it on to the presentation model.
        /// </summary>
        private readonly IMeridianHelper meridianHelper;
        private BaseMapPresentationModel mapPresentationModel;

        public AsyncCommand<PlacemarkClickEventArgs> PlacemarkClickedCommand => mapPresentationModel.PlacemarkClickedCommand;

        public AsyncCommand MapPickerClickedCommand => mapPresentationModel.MapPickerClickedCommand;

        public bool IsMapViewEnabled => mapPresentationModel.IsMapViewEnabled;

        public MapPageModel(
            IAppStateManager appStateManager,
            IConnectivity connectivityService,
            IExternalLoggingService externalLoggingService,
            IAppServices appServices,
            IAnalyticsService analyticsService,
            IDataService dataService,
            ICameraService cameraService,
            IPhotoAlbumService photoAlbumService,
            IMeridianHelper meridianHelper,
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
            this.meridianHelper = meridianHelper;
        }

        public override string ScreenContext => "floor maps page";

        public string MeridianLocationID => mapPresentationModel.MeridianLocationID;

        public string MeridianFloorID => mapPresentationModel.MeridianFloorID;

        public string MeridianShowRoom => mapPresentationModel.MeridianShowRoom;

        public string MeridianFloorMapID => mapPresentationModel.MeridianFloorMapID;

        public MapRequestAction? MapAction => mapPresentationModel.MapAction;

        public override void Init(object initData)
        {
            base.Init(initData);
            // Built after base.Init so that it gets BuyerMarket as the base has left it; each Init
            // call replaces the previous instance.
            mapPresentationModel = new BaseMapPresentationModel(this, BuyerMarket, ScreenContext, meridianHelper);

            // Any initData that is not a MapRequest becomes null here and is still passed on to
            // the presentation model.
            var initialMarketMapRequest = initData as MapRequest;
            mapPresentationModel.Init(initialMarketMapRequest);
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            await mapPresentationModel.EnsureMapStatus();
        }
    }
}
