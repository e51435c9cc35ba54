/*
 * Works out a brand's market-plan status and applies plan changes to a VisitedBrand, while
 * counting the data updates each change is expected to produce. GetMarketPlanStatusForBrand is
 * static and is also called by VisitedBrand whenever its MarketPlan is assigned.
 * SetShowroomToVisited and TogglePlanForBrand call the data services, then assign
 * visitedBrand.MarketPlan so that its setter recomputes the status text. Each change first sets
 * both counters and starts one 5000 ms one-shot timer per counter; the Received methods count
 * down, and a timer that fires first forces its counter to zero.
 */
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using MongoDB.Bson;
using Xamarin.Essentials;
using System.Timers;

namespace PriroNia.DataStorage.Helpers
{
    public class MarketPlanStatusHelper
    {
        /// <summary>
        /// How long each counter may wait for its expected updates before its timer resets it to
        /// zero.
        /// </summary>
        public const double TimeToWaitBeforeEndingToggleProgressInMs = 5000;

        private Timer inProgressVisitedBrandsTimer;
        private Timer inProgressMarketPlanTimer;

        /// <summary>
        /// Updates still expected after a change; it can drop below zero if updates arrive while no
        /// change is pending.
        /// </summary>
        public int InProgressVisitedBrandsSuppressionCount { get; set; }

        public int InProgressMarketPlanSuppressionCount { get; set; }

        /// <summary>
        /// A null plan gives NotOnPlan. For an exhibitor's own brand, a visit date gives
        /// OnPlanAndVisited and no date gives OnPlan. For a shown-by brand the visit date is
        /// ignored.
        /// </summary>
        public static BrandMarketPlanStatus GetMarketPlanStatusForBrand(MarketPlanModel marketPlanModel, ObjectId? brandId, bool isBrandShownBy)
        {
            if (marketPlanModel == null)
            {
                return BrandMarketPlanStatus.NotOnPlan;
            }

            var status = !marketPlanModel.DateLastVisited.HasValue || isBrandShownBy ? BrandMarketPlanStatus.OnPlan : BrandMarketPlanStatus.OnPlanAndVisited;

            // Example: a visited plan with isBrandShownBy true starts as OnPlan, and becomes
            // NotOnPlan unless some BrandsBeingShown entry has this brandId; a null brandId never
            // matches.
            var foundBrandOnPlan = false;
            if (isBrandShownBy)
            {
                foreach (var brand in marketPlanModel.BrandsBeingShown)
                {
                    if (brandId == brand.Id)
                    {
                        foundBrandOnPlan = true;
                        break;
                    }
                }
            }

            if (isBrandShownBy && !foundBrandOnPlan)
            {
                status = BrandMarketPlanStatus.NotOnPlan;
            }

            return status;
        }

        /// <summary>
        /// Set the Showroom to be Visited and, if successful, update the associated MarketPlanModel as well.
        /// </summary>
        /// <param name="dataService">Data Service instance</param>
        /// <param name="visitedBrand">Visited brand containing MarketPlanModel instance that also needs updating</param>
        /// <param name="exhibitorCoreBrandId">Exhibitor CoreBrandId (AKA GlobalUniqueId)</param>
        /// <param name="buyerId">BuyerId to update</param>
        /// <param name="marketId">MarketId to which Showroom belongs</param>
        public void SetShowroomToVisited(IDataService dataService, VisitedBrand visitedBrand, string exhibitorCoreBrandId, string buyerId, int marketId)
        {
            // Expects two visited-brand updates and one market-plan update; the counters are set
            // even when the service call below fails, and then lapse at the timeout.
            StartProgressForTogglePlanForBrand(2, 1);
            if (dataService.GetShowroomService(false).SetShowroomToVisited(exhibitorCoreBrandId, buyerId, marketId))
            {
                // Update MarketPlanModel if one exists, and if showroom visit date is
                // changed successfully
                if (visitedBrand != null && visitedBrand.MarketPlan != null)
                {
                    visitedBrand.MarketPlan.DateLastVisited = System.DateTime.UtcNow;
                    // Reassigning runs VisitedBrand's MarketPlan setter, which refreshes the
                    // status text; changing DateLastVisited alone would not.
                    visitedBrand.MarketPlan = visitedBrand.MarketPlan.CopyFrom();
                }
            }
        }

        /// <summary>
        /// Method to add or remove a brand from the user's market plan, sometimes event requiring a brand
        /// to be (re)created before this toggle can be done.
        /// </summary>
        /// <returns>Updated MarketPlanModel if it's not null, which it should probably not be</returns>
        public MarketPlanModel TogglePlanForBrand(IMarketModel pageModel, IDataService dataService, VisitedBrand visitedBrand)
        {
            if (visitedBrand == null)
            {
                return null;
            }

            var status = GetMarketPlanStatusForBrand(visitedBrand.MarketPlan, visitedBrand.BrandId, visitedBrand.IsShownBy);

            // Visited plan entries are left unchanged here, as is any brand when there is no buyer
            // market.
            if (pageModel.BuyerMarket == null || status == BrandMarketPlanStatus.OnPlanAndVisited)
            {
                return null;
            }

            var marketPlanService = dataService.GetMarketPlanService();
            var visitBrandService = dataService.GetVisitedBrandService();
            if (visitBrandService != null && marketPlanService != null)
            {
                var brand = visitBrandService.BrandFromVisitedBrand(visitedBrand);
                if (brand == null)
                {
                    return null;
                }
                // Counters, timers and the haptic click only start once both services and the
                // resolved Brand exist.
                StartProgressForTogglePlanForBrand();
                pageModel.HapticResponse(HapticFeedbackType.Click);
                // Adding needs the registration's buyer id; the result is stored only when
                // non-null but is returned either way.
                if (status == BrandMarketPlanStatus.NotOnPlan && pageModel.BuyerMarket.UserRegistration != null)
                {
                    var marketPlan = marketPlanService.AddBrandToMarketPlan(pageModel.BuyerMarket.UserRegistration.BuyerId, pageModel.BuyerMarket.MarketId, brand);
                    if (marketPlan != null)
                    {
                        visitedBrand.MarketPlan = marketPlan;
                    }
                    return marketPlan;
                }

                // Every other case, including NotOnPlan without a registration, tries removal;
                // setting MarketPlan to null resets MarketPlanId and the status. This path returns
                // null.
                if (visitedBrand.MarketPlan != null && marketPlanService.RemoveBrandFromMarketPlan(visitedBrand.MarketPlan, brand))
                {
                    visitedBrand.MarketPlan = null;
                }
            }

            return null;
        }

        /// <summary>
        /// Overwrites both counters and replaces both timers, so a new change restarts both waits.
        /// </summary>
        private void StartProgressForTogglePlanForBrand(int visitedBrandsSuppressionCount = 1, int marketPlanSuppressionCount = 1)
        {
            InProgressVisitedBrandsSuppressionCount = visitedBrandsSuppressionCount;
            InProgressMarketPlanSuppressionCount = marketPlanSuppressionCount;

            inProgressVisitedBrandsTimer = new Timer { Interval = TimeToWaitBeforeEndingToggleProgressInMs, AutoReset = false };
            inProgressVisitedBrandsTimer.Elapsed += NoVisitedBrandsUpdateReceived;
            inProgressVisitedBrandsTimer.Start();

            inProgressMarketPlanTimer = new Timer { Interval = TimeToWaitBeforeEndingToggleProgressInMs, AutoReset = false };
            inProgressMarketPlanTimer.Elapsed += NoMarketPlanUpdateReceived;
            inProgressMarketPlanTimer.Start();
        }

        /// <summary>
        /// Example: after SetShowroomToVisited the counter is 2; the first update leaves 1 with the
        /// timer running, and the second reaches 0, stopping and dropping the timer.
        /// </summary>
        public void VisitedBrandsUpdateReceived()
        {
            InProgressVisitedBrandsSuppressionCount--;
            if (InProgressVisitedBrandsSuppressionCount <= 0 && inProgressVisitedBrandsTimer != null)
            {
                inProgressVisitedBrandsTimer.Stop();
                inProgressVisitedBrandsTimer = null;
            }
        }

        public void MarketPlanUpdateReceived()
        {
            InProgressMarketPlanSuppressionCount--;
            if (InProgressMarketPlanSuppressionCount <= 0 && inProgressMarketPlanTimer != null)
            {
                inProgressMarketPlanTimer.Stop();
                inProgressMarketPlanTimer = null;
            }
        }

        /// <summary>
        /// No SynchronizingObject is set, so Elapsed runs on a thread-pool thread.
        /// </summary>
        private void NoVisitedBrandsUpdateReceived(object sender, ElapsedEventArgs e)
        {
            InProgressVisitedBrandsSuppressionCount = 0;
        }

        private void NoMarketPlanUpdateReceived(object sender, ElapsedEventArgs e)
        {
            InProgressMarketPlanSuppressionCount = 0;
        }
    }
}
