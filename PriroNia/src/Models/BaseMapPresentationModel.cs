/*
 * Prepares the indoor map for one buyer market and handles taps on its placemarks. Init reads the
 * map request, fetches the market's Meridian settings, and sets up or updates Meridian through two
 * static fields shared by every instance. It then works out which floor and showroom to show. A
 * placemark tap looks up the exhibitor by floor map id, stores the chosen brand and showroom, and
 * opens a popup that receives this model; OnShowroomDetails and OnGetDirections close that popup
 * before navigating.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmHelpers.Commands;
using Xamarin.Forms;

using EvsaVia.OblaDor.Shared.Realm.Brand;

using PriroNia.Common.Interfaces;
using PriroNia.Constants;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;
using PriroNia.PageModels;
using PriroNia.Common.Models;
using FreshMvvm;
using System.Collections.Generic;
using EvsaVia.OblaDor.Shared.Realm.Location;
using PriroNia.Controls.MapView;
using EvsaVia.OblaDor.Realm;
using PriroNia.Exceptions;

namespace PriroNia.Models
{
	public class BaseMapPresentationModel : IShowroomPresentationHelper
    {
        private readonly BuyerMarket buyerMarket;
        private readonly string screenContext;
        private readonly IMeridianHelper meridianHelper;
        private readonly IPresentationHelper presentationHelper;
        public MapRequest MapRequest { get; private set; }
        public bool IsMapViewEnabled { get; set; }

        public AsyncCommand MapPickerClickedCommand { get; set; }
        public AsyncCommand<PlacemarkClickEventArgs> PlacemarkClickedCommand { get; set; }

        public MapRequestAction? MapAction { get; set; }

        public String MeridianFloorID { get; set; }
        public String MeridianLocationID { get; set; }
        public String MeridianShowRoom { get; set; }
        public String MeridianFloorMapID { get; set; }


        public Brand ChosenBrand { get; set; }
        public Showroom ChosenShowroom { get; set; }


        /// <summary>
        /// Static, so shared by every instance: the market whose Meridian settings were last
        /// applied. Init compares against it to decide whether UpdateMeridian must run.
        /// </summary>
        private static string configuredLocation { get; set; }
        /// <summary>
        /// Static flag set after the first SetupMeridian call, so later Init calls only update
        /// Meridian instead of setting it up again.
        /// </summary>
        private static bool isMeridianConfigured { get; set; }
        public BaseMapPresentationModel(
            IPresentationHelper presentationHelper,

            BuyerMarket buyerMarket,
            string screenContext,
            IMeridianHelper meridianHelper
        )
        {
            PlacemarkClickedCommand = new AsyncCommand<PlacemarkClickEventArgs>(OnPlacemarkClickedAsync);
            MapPickerClickedCommand = new AsyncCommand(OnMapPickerClickedAsync);
            this.buyerMarket = buyerMarket;
            this.screenContext = screenContext;
            this.meridianHelper = meridianHelper;
            this.presentationHelper = presentationHelper;

        }

        public void Init(MapRequest mapRequest)
        {
            // Captured once here; EnsureMapStatus later shows the no-internet alert only if the
            // map was disabled at Init and the connection is still down.
            IsMapViewEnabled = presentationHelper.ConnectivityService.IsInternetAccessAvailable;

            try
            {
                MapRequest = mapRequest;

                // A null request leaves MapRequest null and skips all map setup; EnsureMapStatus
                // then only records that the request was missing.
                if (mapRequest != null)
                {
                    var simulateMeridianGpsSignal = mapRequest.UseSimulatedLocation;

                    var marketLocation = buyerMarket.Market.ChannelShortName;

                    var meridianSettings = FreshIOC.Container.Resolve<IAppSettings>().GetMeridianSettings(marketLocation);
                    // Without settings or an editor token the user sees the map error alert and
                    // returns early. No floor or location fields are set, and configuredLocation
                    // keeps its old value.
                    if (meridianSettings == null || meridianSettings.MeridianEditorToken == null)
                    {
                        ShowMapErrorMessage();
                        return;
                    }

                    // Computed before configuredLocation is overwritten below. Example: the first
                    // Init for market A runs SetupMeridian, a second Init for A runs neither call,
                    // and a later Init for B runs UpdateMeridian with B's token.
                    var locationChanged = configuredLocation != marketLocation;
                    if (!isMeridianConfigured)
                    {
                        meridianHelper.SetupMeridian(meridianSettings.MeridianEditorToken, simulateMeridianGpsSignal);
                        isMeridianConfigured = true;
                    } 
                    else if (locationChanged)
                    {
                        meridianHelper.UpdateMeridian(meridianSettings.MeridianEditorToken, simulateMeridianGpsSignal);
                    }

                    presentationHelper.AnalyticsService.TrackScreenMarketInfo(screenContext, buyerMarket);
                    // Recorded only after setup or update has returned without throwing, so the
                    // next Init compares against the market Meridian was last configured for.
                    configuredLocation = marketLocation;
                    MeridianLocationID = meridianSettings.MeridianLocationID;
                    MapAction = MapRequest.Action;
                    // Without a showroom the market's default Meridian floor is used and no
                    // showroom is set.
                    if (mapRequest.Showroom == null)
                    {
                        MeridianFloorID = meridianSettings.DefaultMeridianFloorID;

                        if (meridianHelper.IsOnsite(marketLocation))
                        {
                            MeridianFloorID = meridianSettings.DefaultMeridianFloorID;
                            MeridianShowRoom = null;
                        }
                        else
                        {
                            MeridianFloorID = meridianSettings.DefaultMeridianFloorID;
                            MeridianShowRoom = null;
                        }
                    }
                    else
                    {
                        MeridianShowRoom = mapRequest.Showroom.RoomId;
                        MeridianFloorMapID = mapRequest.Showroom.FloorMapId;
                        var buildingName = mapRequest.Showroom.BuildingId;
                        // Building and floor ids may arrive with %20 in place of spaces; only that
                        // sequence is decoded, e.g. "North%20Tower" becomes "North Tower", before
                        // matching names.
                        buildingName = buildingName.Replace("%20", " ");
                        var floorNo = mapRequest.Showroom.Floor;
                        floorNo = floorNo.Replace("%20", " ");

                        // Maps the showroom's building and floor to that floor's Meridian id. If
                        // the market location or the building isn't found, MeridianFloorID keeps
                        // whatever value it already had.
                        var Location = presentationHelper.DataService.GetLocationService().GetMarketLocation(buyerMarket.MarketId);

                        if (Location != null)
                        {
                            // Names are compared case-insensitively through ToLower, and the first
                            // match wins if several buildings share a name.
                            var Building = Location.Buildings.Where(x => x.Name.ToLower() == buildingName.ToLower()).FirstOrDefault();

                            if (Building != null)
                            {
                                var Floor = Building.Floors.Where(f => f.Number.ToLower() == floorNo.ToLower()).FirstOrDefault();

                                // A matching floor with no Meridian id falls back to the default
                                // floor, the same as when no floor matches.
                                if (Floor != null && !String.IsNullOrEmpty(Floor.MeridianLocationId))
                                {
                                    MeridianFloorID = Floor.MeridianLocationId;
                                }
                                else
                                {
                                    MeridianFloorID = meridianSettings.DefaultMeridianFloorID;
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // Any failure during setup is shown as the map error alert and logged rather than
                // rethrown. This includes a null building or floor string, since Replace on null
                // throws.
                ShowMapErrorMessage();
                presentationHelper.ExternalLoggingService.RecordHandledException(e);
            }
        }

        /// <summary>
        /// Shows the no-internet alert when the map is unusable and records analytics for the
        /// request. For ShowDirections it also logs the showroom's floor map id, or notes that no
        /// showroom was given.
        /// </summary>
        public async Task EnsureMapStatus()
        {
            if (!IsMapViewEnabled && !presentationHelper.ConnectivityService.IsInternetAccessAvailable)
            {
                await presentationHelper.DisplayAlert(NetworkConnectivityConstants.NO_INTERNET_ACCESS_ALERT_TITLE, NetworkConnectivityConstants.NO_INTERNET_ACCESS_ALERT_MESSAGE, NetworkConnectivityConstants.NO_INTERNET_ACCESS_ALERT_BUTTON_TEXT);
            }

            if (MapRequest != null)
			{
				presentationHelper.AnalyticsService.TrackEvent(screenContext, "ViewIsAppearing", "mapRequest.Action", $"{MapRequest.Action}");

				if (MapRequest.Action == MapRequestAction.ShowDirections)
				{
                    if (await EnsureDirectionsAreAvailable())
                    {
                        if (MapRequest.Showroom != null)
                        {
                            var floorMapId = MapRequest.Showroom.FloorMapId;
                            presentationHelper.AnalyticsService.TrackEvent(screenContext, "ViewIsAppearing", "FloorMapId", floorMapId ?? "");
                        }
                        else
                        {
                            presentationHelper.AnalyticsService.TrackEvent(screenContext, "ViewIsAppearing", "EnsureDirections", "directions are available, but showroom is not!");
                        }
                    }
                    else
					{
						presentationHelper.AnalyticsService.TrackEvent(screenContext, "ViewIsAppearing", "EnsureDirections", "directions are not available!");
					}
				}
			}
			else
			{
				presentationHelper.AnalyticsService.TrackEvent(screenContext, "ViewIsAppearing", "mapRequest.Action", "mapRequest is null!");
			}
		}

		/// <summary>
		/// Closes the placemark popup before pushing the details page for ChosenBrand. ChosenBrand
		/// must be non-null, because its Name is read for analytics.
		/// </summary>
		public async Task OnShowroomDetails()
		{
            await presentationHelper.ClosePopup();
			await presentationHelper.PushPageModel<ShowroomDetailsPageModel>(new BaseMarketPageNavigationArgs { BuyerMarket = buyerMarket, Brand = ChosenBrand });
            presentationHelper.AnalyticsService.TrackEvent(null, "view visited showroom details", "showroom name", ChosenBrand.Name);
        }

        /// <summary>
        /// Does nothing without a map control or when directions aren't available. Otherwise it
        /// closes the popup, then asks the map control for directions with a null argument.
        /// </summary>
        public async Task OnGetDirections()
        {
            if (presentationHelper.AppStateManager.MapControl == null)
			{
				return;
            }

            var directionsAreAvailable = await EnsureDirectionsAreAvailable();
            if (!directionsAreAvailable)
            {
                return;
            }

            await presentationHelper.ClosePopup();
			presentationHelper.AppStateManager.MapControl.OnRequestDirections(null);
		}

		async Task<bool> EnsureDirectionsAreAvailable()
		{
            return await Task.FromResult(true);
        }

		void ShowMapErrorMessage()
		{
			presentationHelper.DisplayAlert("Map Error", "It looks like we ran into an issue! Please try again!", "Ok").ConfigureAwait(true);
		}

		/// <summary>
		/// Opens the popup only when the tapped placemark resolves to an exhibitor and a showroom;
		/// otherwise an alert names the placemark's title.
		/// </summary>
		public async Task OnPlacemarkClickedAsync(PlacemarkClickEventArgs args)
		{
            if (SetChosenBrandAndShowroom(args))
            {
                await OpenPlacemarkPopup();
            }
            else
            {
                await presentationHelper.DisplayAlert("Oh no!", $"This Location for {args.Title} appears to have incorrect data. Other Locations should not be affected and our team was alerted!", "OK");
            }

        }

        /// <summary>
        /// Resolves args.Uid, a floor map id, to the exhibitor in this market. Both selections are
        /// cleared first, so a failed lookup never leaves the previous choice behind. Returns false
        /// after logging when no exhibitor matches, or when none of its showrooms has that floor
        /// map id, because First throws in that case.
        /// </summary>
        private bool SetChosenBrandAndShowroom(PlacemarkClickEventArgs args)
        {
            try
            {
                ChosenShowroom = null;
                ChosenBrand = null;

                var exhibitorInfo = presentationHelper.DataService.GetBrandService().GetExhibitorInfoByFloorMapId(args.Uid, buyerMarket.MarketId);

                if (exhibitorInfo != null)
                {
                    ChosenShowroom = exhibitorInfo.Showrooms.First(s => s.FloorMapId == args.Uid);
                    ChosenBrand = exhibitorInfo.MainBrand;

                    return true;
                }
                else
                {
                    throw new InvalidMapPlacemarkException();
                }

            }
            catch (Exception e)
            {
                // The log entry carries the floor map id, the pin title and the market id, so the
                // placemark with bad data can be traced.
                var ps = new Dictionary<string, string>();
                ps["floorMapId"] = args.Uid;
                ps["mapPinTitle"] = args.Title;
                ps["marketId"] = buyerMarket.MarketId.ToString();
                presentationHelper.ExternalLoggingService.RecordHandledException(e, ps);
            }

            return false;
        }

        private async Task OpenPlacemarkPopup()
        {
            // Won't open the popup without a brand. The popup gets this model as its showroom
            // helper, together with the chosen brand and showroom.
            if (ChosenBrand == null)
			{
				return;
			}

			await presentationHelper.PushPopupPageModel<PlacemarkPopupPageModel>(new PlacemarkSelectionData { ShowroomPresentationHelper = this, Brand = ChosenBrand, Showroom = ChosenShowroom });
		}

		public async Task OnMapPickerClickedAsync()
		{
			await presentationHelper.DisplayAlert("title", "you clicked the map picker", "Cancel");
		}
    }

}
