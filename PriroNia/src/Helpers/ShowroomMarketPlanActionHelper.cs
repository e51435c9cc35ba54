/*
 * Drives a brand's market plan button on a showroom screen. The constructor takes the screen
 * context, data service and market from the action parent and wraps the brand in a VisitedBrand.
 * OnShowroomMarketPlanAction moves the plan one step: with no plan it adds the brand, and with an
 * unvisited plan it marks the showroom as visited. Each step refreshes the button and the
 * VisitedBrand first, then saves through MarketPlanStatusHelper and logs an analytics event. The
 * public UpdatePlanActionProperties only refreshes the button, using the status derived from an
 * existing plan.
 */
using System;
using System.Threading.Tasks;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Helpers;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;
using Xamarin.Forms;

namespace PriroNia.Helpers
{
    public class ShowroomMarketPlanActionHelper
    {
        private readonly MarketPlanStatusHelper marketPlanStatusHelper;
        private readonly IDataService dataService;

        public ShowroomMarketPlanActionHelper(
            IMarketPlanActionParent actionParent,
            MarketPlanModel marketPlan,
            Brand brand,
            IPhotoAlbumService photoAlbumService
        )
        {
            marketPlanStatusHelper = new MarketPlanStatusHelper();
            // These values are read once here, so if the parent later reassigns them this helper
            // won't see the change.
            ScreenContext = actionParent.ScreenContext;
            dataService = actionParent.DataService;
            BuyerMarket = actionParent.BuyerMarket;

            ActionParent = actionParent;
            MarketPlan = marketPlan;
            Brand = brand;
            VisitedBrand = new VisitedBrand(Brand, photoAlbumService);
        }

        public BuyerMarket? BuyerMarket { get; set; }

        public IMarketPlanActionParent ActionParent { get; }

        public MarketPlanModel? MarketPlan { get; set; }

        public string ScreenContext { get; }

        public Brand Brand { get; set; }

        public VisitedBrand VisitedBrand { get; set; }

        public async Task OnShowroomMarketPlanAction()
        {
            if (MarketPlan == null)
            {
                // Adding a brand needs a registered buyer; without UserRegistration the tap does
                // nothing.
                if (BuyerMarket != null && BuyerMarket.UserRegistration != null && Brand != null)
                {
                    // The button changes before the data is saved. The toggle's result becomes
                    // MarketPlan, so a later tap can take the visited branch.
                    await UpdatePlanActionPropertiesAsync(BrandMarketPlanStatus.OnPlan, null);
                    MarketPlan = marketPlanStatusHelper?.TogglePlanForBrand(ActionParent, dataService, VisitedBrand);
                    ActionParent.AnalyticsService.TrackEvent(ScreenContext, "brand details add brand to market plan");
                }
            }
            else if (!MarketPlan.HasBeenVisited && BuyerMarket != null && BuyerMarket.UserRegistration != null)
            {
                // Plans already visited fall through unchanged. Here the visit is stamped with
                // local time, which also shows up in the status text.
                await UpdatePlanActionPropertiesAsync(BrandMarketPlanStatus.OnPlanAndVisited, DateTime.Now);
                marketPlanStatusHelper?.SetShowroomToVisited(dataService, VisitedBrand, MarketPlan.ExhibitorCoreBrandId, BuyerMarket.UserRegistration.BuyerId, BuyerMarket.MarketId);
                ActionParent.AnalyticsService.TrackEvent(ScreenContext, "brand details set showroom to visited");
            }
        }

        public void UpdatePlanActionProperties(
            MarketPlanModel? marketPlan
        )
        {
            if (Brand == null || VisitedBrand == null)
            {
                return;
            }

            // The status is derived from the plan together with the brand id and the brand's
            // IsShownBy value.
            BrandMarketPlanStatus planStatus = MarketPlanStatusHelper.GetMarketPlanStatusForBrand(marketPlan, Brand.Id, VisitedBrand.IsShownBy);
            UpdatePlanActionProperties(
                planStatus,
                marketPlan?.DateLastVisited
            );
        }

        private void UpdatePlanActionProperties(
            BrandMarketPlanStatus planStatus,
            DateTime? dateLastVisited
        )
        {
            // Both colours are looked up in the app resources on every call; if a key is missing,
            // the lookup throws.
            Color darkGreen = (Color)Application.Current.Resources["AppDarkGreen"];
            Color bgLightGreen = (Color)Application.Current.Resources["MarketPlannerLightGreenBackground"];
            string detailPlanActionStatusText;
            string detailPlanActionText;
            string detailPlanActionIcon;
            Color detailPlanActionPillBackgroundColor;
            Color detailPlanActionTextColor;
            Color detailPlanActionIconColor;

            // Each status sets a status label, an action label, an icon glyph and three colours;
            // for example, OnPlan shows "on plan" with the action "mark as visited".
            switch (planStatus)
            {
                case BrandMarketPlanStatus.NotOnPlan:
                    {
                        detailPlanActionStatusText = string.Empty;
                        detailPlanActionText = "add to plan";
                        detailPlanActionIcon = "\uE9AB";
                        detailPlanActionPillBackgroundColor = darkGreen;
                        detailPlanActionTextColor = bgLightGreen;
                        detailPlanActionIconColor = darkGreen;
                        break;
                    }
                case BrandMarketPlanStatus.OnPlan:
                    {
                        detailPlanActionStatusText = "on plan";
                        detailPlanActionText = "mark as visited";
                        detailPlanActionIcon = "\uE9B7";
                        detailPlanActionPillBackgroundColor = darkGreen;
                        detailPlanActionTextColor = bgLightGreen;
                        detailPlanActionIconColor = darkGreen;
                        break;
                    }
                case BrandMarketPlanStatus.OnPlanAndVisited:
                    {
                        // MMMM dd, yyyy writes the full month name in the current culture with a
                        // two-digit day, and ToLower then lowercases the whole label.
                        detailPlanActionStatusText = !dateLastVisited.HasValue ? "visited" : $"visited {dateLastVisited:MMMM dd, yyyy}".ToLower();
                        detailPlanActionText = "visited";
                        detailPlanActionIcon = "\uE9B7";
                        detailPlanActionPillBackgroundColor = Color.White;
                        detailPlanActionTextColor = darkGreen;
                        detailPlanActionIconColor = Color.White;
                        break;
                    }
                default:
                    // Any other status leaves the parent's properties untouched.
                    return;
            }

            // All six values reach the parent in a single call.
            ActionParent.SetPlanActionProperties(
                detailPlanActionStatusText,
                detailPlanActionText,
                detailPlanActionIcon,
                detailPlanActionPillBackgroundColor,
                detailPlanActionTextColor,
                detailPlanActionIconColor
            );
        }

        private async Task UpdatePlanActionPropertiesAsync(
            BrandMarketPlanStatus planStatus,
            DateTime? dateLastVisited
        )
        {
            // Uses the same guard as the public overload, so without a brand nothing changes.
            if (Brand == null || VisitedBrand == null)
            {
                return;
            }

            UpdatePlanActionProperties(
                planStatus,
                dateLastVisited
            );

            if (VisitedBrand != null)
            {
                // Keeps the VisitedBrand's own status fields in step with the button.
                VisitedBrand.UpdatePlanStatusProperties(planStatus, dateLastVisited);
            }

            // Everything above runs synchronously; awaiting Task.Yield makes the caller's next
            // step, the save, resume in a later continuation.
            await Task.Yield();
        }
    }
}
