/*
 * Keeps, per market id, a cached list of VisitedBrand entries built from that market's brands and
 * showroom visits, and keeps those entries current by reacting to brand, showroom and market-plan
 * events. UpdateVisitedBrands builds a market's list, stores it and raises VisitedBrandsUpdated;
 * GetVisitedBrands returns the cached list or builds it on first request. The plan and showroom
 * handlers patch cached entries in place and only act on markets already cached, while a brand
 * update rebuilds the market's list. Reset empties the cache, so those handlers do nothing until a
 * list is built again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Extensions;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using Realms;
using Xamarin.Forms;

namespace PriroNia.DataStorage.Services
{
    public class VisitedBrandService : BaseDataService, IVisitedBrandService
    {
        public event DataUpdatedEventHandler<IList<VisitedBrand>> VisitedBrandsUpdated;

        /// <summary>
        /// Lists are handed out by reference, so the in-place edits from the handlers reach callers
        /// holding an earlier result.
        /// </summary>
        readonly Dictionary<int, List<VisitedBrand>> cachedVisitedBrandsByMarketId = new Dictionary<int, List<VisitedBrand>>();

        readonly IBrandService brandService;
        readonly IShowroomService showroomService;
        readonly IMarketPlanService marketPlanService;
        readonly IPhotoAlbumService photoAlbumService;

        public VisitedBrandService(IDataService dataService, IDataSource dataSource, IDataSubscriptionProvider dataSubscriptionProvider, 
                                   IServiceResolver serviceResolver, IPhotoAlbumService photoAlbumService) 
        : base(dataService, dataSource, dataSubscriptionProvider, serviceResolver)
        {
            showroomService = dataService.GetShowroomService(false);
            marketPlanService = dataService.GetMarketPlanService();
            brandService = dataService.GetBrandService();
            brandService.BrandsForMarketUpdated += BrandService_brandsUpdated;
            showroomService.MostRecentShowroomVisitUpdated += ShowroomService_MostRecentShowroomVisitUpdated;
            showroomService.ShowroomVisitCreated += ShowroomService_ShowroomVisitCreated;
            marketPlanService.MarketPlanModelAdded += MarketPlanService_MarketPlanModelAdded;
            marketPlanService.ExistingMarketPlanModelUpdated += MarketPlanService_ExistingMarketPlanModelUpdated;
            marketPlanService.MarketPlanModelRemoved += MarketPlanService_MarketPlanModelRemoved;
            this.photoAlbumService = photoAlbumService;
        }

        /// <summary>
        /// Every cached entry with the plan's exhibitor core brand id gets the plan, with no
        /// per-brand check like the one SetMarketPlanModelForBrand applies.
        /// </summary>
        void MarketPlanService_MarketPlanModelAdded(object sender, MarketPlanModelAddedEventArgs args)
        {
            if (cachedVisitedBrandsByMarketId == null || !cachedVisitedBrandsByMarketId.ContainsKey(args.MarketId)) { return; }

            var marketPlan = marketPlanService.GetMarketPlan(args.MarketId, args.ExhibitorCoreBrandId);
            if (marketPlan == null) { return; }

            foreach (var visitedBrand in cachedVisitedBrandsByMarketId[marketPlan.MarketId])
            {
                if (visitedBrand.ExhibitorCoreBrandId != marketPlan.ExhibitorCoreBrandId) { continue; }
                
                visitedBrand.MarketPlan = marketPlan;
            }
        }

        /// <summary>
        /// Matches on the inner plan's Id, so the updated model only replaces a model already
        /// attached; entries without a plan stay without one.
        /// </summary>
        void MarketPlanService_ExistingMarketPlanModelUpdated(object sender, DataUpdatedEventArgs<MarketPlanModel> args)
        {
            if (args == null || args.DataUpdated == null || args.DataUpdated.MarketPlan == null) { return; }

            if (cachedVisitedBrandsByMarketId == null || !cachedVisitedBrandsByMarketId.ContainsKey(args.DataUpdated.MarketId)) { return; }

            var marketPlan = args.DataUpdated;
            foreach (var visitedBrand in cachedVisitedBrandsByMarketId[marketPlan.MarketId])
            {
                if (visitedBrand.MarketPlan == null) { continue; }
                if (visitedBrand.MarketPlan.MarketPlan == null) { continue; }
                if (visitedBrand.MarketPlan.MarketPlan.Id != args.DataUpdated.MarketPlan.Id) { continue; }

                visitedBrand.MarketPlan = args.DataUpdated;
            }
        }

        void MarketPlanService_MarketPlanModelRemoved(object sender, MarketPlanModelRemovedEventArgs args)
        {
            if (cachedVisitedBrandsByMarketId == null || !cachedVisitedBrandsByMarketId.ContainsKey(args.MarketId)) { return; }

            foreach (var visitedBrand in cachedVisitedBrandsByMarketId[args.MarketId])
            {
                // Entries whose MarketPlanId is null or different are left alone; only matching
                // ones lose their plan.
                if (visitedBrand.MarketPlanId == null) { continue; }
                if (visitedBrand.MarketPlanId != args.MarketPlanId) { continue; }

                visitedBrand.MarketPlan = null;
            }
        }

        /// <summary>
        /// Only entries that already hold a plan are refreshed (visited date and plan); entries
        /// without one keep a null plan after the visit.
        /// </summary>
        void ShowroomService_ShowroomVisitCreated(object sender, DataUpdatedEventArgs<ShowroomVisit> args)
        {
            if (cachedVisitedBrandsByMarketId == null || !cachedVisitedBrandsByMarketId.ContainsKey(args.DataUpdated.MarketId)) { return; }

            foreach (var visitedBrand in cachedVisitedBrandsByMarketId[args.DataUpdated.MarketId])
            {
                if (visitedBrand.MarketPlan == null) { continue; }
                if (visitedBrand.ExhibitorCoreBrandId != args.DataUpdated.ExhibitorCoreBrandId) { continue; }

                visitedBrand.VisitedDate = args.DataUpdated.Timestamp.DateTime;
                visitedBrand.MarketPlan = marketPlanService.GetMarketPlan(visitedBrand.MarketId, visitedBrand.ExhibitorCoreBrandId);
            }
        }

        /// <summary>
        /// Matching entries are collected here and their photo count set later on the main thread
        /// through Device.BeginInvokeOnMainThread, so code reading PhotoCount right after the event
        /// may still see the old value. Every match gets the same count from the most recent
        /// showroom.
        /// </summary>
        void ShowroomService_MostRecentShowroomVisitUpdated(object sender, MostRecentShowroomVisitUpdatedEventArgs e)
        {
            var listToUpdateOnMainThread = new List<PhotoUpdateProps>();

            if (cachedVisitedBrandsByMarketId != null && cachedVisitedBrandsByMarketId.ContainsKey(e.MostRecentShowroom.MarketId)) {
                foreach(var visitedBrand in cachedVisitedBrandsByMarketId[e.MostRecentShowroom.MarketId]) {
                    if (visitedBrand.ExhibitorCoreBrandId != e.ExhibitorCoreBrandId) { continue; }

                    int count = e.MostRecentShowroom.PhotoCount;

                    listToUpdateOnMainThread.Add(new PhotoUpdateProps(visitedBrand, count));
                 
                }
            }

            if (listToUpdateOnMainThread.Count > 0)
             {
                 Device.BeginInvokeOnMainThread(() =>
                 {
                     foreach (var photoprops in listToUpdateOnMainThread)
                     {
                         photoprops.VisitedBrand.PhotoCount = photoprops.PhotoCount;
                     }
                 });
             }
        }

        /// <summary>
        /// A cache hit returns the stored list without raising VisitedBrandsUpdated; a miss builds
        /// it through UpdateVisitedBrands, which does raise it.
        /// </summary>
        public IList<VisitedBrand> GetVisitedBrands(int marketId)
        {
            if (cachedVisitedBrandsByMarketId != null && cachedVisitedBrandsByMarketId.ContainsKey(marketId))
            {
                return cachedVisitedBrandsByMarketId[marketId];
            }

            return UpdateVisitedBrands(marketId);
        }

        /// <summary>
        /// Builds a fresh, uncached list of the brands shown by the given brand's exhibitor in its
        /// market, or an empty list when the brand, its ShownBy or dataService is null.
        /// </summary>
        public IList<VisitedBrand> GetVisitedBrandsShownByBrand(Brand exhibitingBrand)
        {
            var visitedBindlesList = new List<VisitedBrand>();
            if (exhibitingBrand == null || exhibitingBrand.ShownBy == null || dataService == null) { return visitedBindlesList; }

            // Newest first, so FirstOrDefault below is the latest visit, or null when there is
            // none and VisitedDate stays null.
            var showroomVisits = dataSource.All<ShowroomVisit>()
                                           .Where((sv) => sv.MarketId == exhibitingBrand.MarketId && sv.ExhibitorCoreBrandId == exhibitingBrand.ShownBy.ExhibitorCoreBrandId)
                                           .OrderByDescending(sv => sv.Timestamp);
            var mostRecentVisit = showroomVisits.FirstOrDefault();

            var brands = brandService.GetBrands(exhibitingBrand.MarketId);
            foreach (var brand in brands)
            {
                if (brand.IsBrandShownbyAnyExhibitor() && brand.IsBrandShownbyExhibitor(exhibitingBrand))
                {
                    // Every entry gets its own ToList copy of the same exhibitor-wide visit list.
                    var visitedBrand = new VisitedBrand(brand, photoAlbumService)
                    {
                        BrandVisits = showroomVisits.ToList(),
                        VisitedDate = mostRecentVisit?.Timestamp.DateTime
                    };
                    visitedBindlesList.Add(visitedBrand);
                }
            }

            // One plan lookup for the exhibitor serves all entries; SetMarketPlanModelForBrand
            // decides per entry whether it applies.
            if (visitedBindlesList.Count > 0) {
                var exhibitingCoreBrandId = exhibitingBrand.ShownBy.ExhibitorCoreBrandId;
                var marketPlanModel = marketPlanService.GetMarketPlan(exhibitingBrand.MarketId, exhibitingCoreBrandId);
                if (marketPlanModel != null) {
                    foreach (var vb in visitedBindlesList) {
                        SetMarketPlanModelForBrand(vb, marketPlanModel);
                    }
                }
            }

            // Ordered by Name using culture-sensitive string comparison.
            visitedBindlesList.Sort((x, y) => x.Name.CompareTo(y.Name));

            return visitedBindlesList;
        }

        /// <summary>
        /// The plan is set only when the ExhibitorId matches; an entry with IsShownBy false takes
        /// it directly, one with IsShownBy true only if its BrandId is among the plan's
        /// BrandsBeingShown. Otherwise the entry's current plan is left unchanged.
        /// </summary>
        void SetMarketPlanModelForBrand(VisitedBrand visitedBrand, MarketPlanModel marketPlanModel)
        {
            if (visitedBrand.ExhibitorId != marketPlanModel.ExhibitorId) { return; }

            if (!visitedBrand.IsShownBy) {
                visitedBrand.MarketPlan = marketPlanModel;
                return;
            }

            foreach (var brand in marketPlanModel.BrandsBeingShown){
                if (visitedBrand.BrandId == brand.Id) {
                    visitedBrand.MarketPlan = marketPlanModel;
                    return;
                }
            }
        }

        /// <summary>
        /// Expects the market id boxed as an int in the first event parameter; any other type there
        /// throws InvalidCastException. The market's list is rebuilt even if it was not cached
        /// before.
        /// </summary>
        void BrandService_brandsUpdated(object sender, DataUpdatedExEventArgs<Brand> e)
        {
            if (e.Parameters == null || e.Parameters.Length == 0) {
                return;
            }
            var marketId = (int)e.Parameters[0];
            UpdateVisitedBrands(marketId);
        }

        public IList<VisitedBrand> UpdateVisitedBrands(int marketId)
        {
            // Returns an empty, uncached list without raising the event when either service is
            // missing.
            if (brandService == null || showroomService == null) { return new List<VisitedBrand>(); }

            var brands = brandService.GetBrands(marketId);
            var visits = showroomService.GetShowroomVisits(marketId);

            var visitedBindlesList = new List<VisitedBrand>();

            foreach (var brand in brands)
            {
                if (brand.ShownBy != null) { // if there bindle is not being shown, we're not going to add them
                    var visitedBrand = new VisitedBrand(brand, photoAlbumService);
                    // BrandVisits is a deferred Where over visits, evaluated again each time it is
                    // enumerated.
                    visitedBrand.BrandVisits = visits.Where((b) => b.ExhibitorCoreBrandId == visitedBrand.ExhibitorCoreBrandId);
                    visitedBindlesList.Add(visitedBrand);
                }
            }

            // Each group's first visit sets VisitedDate for all entries of that exhibitor core
            // brand; GroupBy keeps source order, so this is the newest visit only if
            // GetShowroomVisits returns newest first. For example, visits for A at t2 then t1 give
            // every brand shown by A the date t2; brands without visits are not touched.
            foreach (var showroomVisit in visits.GroupBy(x => x.ExhibitorCoreBrandId))
            {
                var mostRecentVisit = showroomVisit.FirstOrDefault();

                var visitedBinCollection = visitedBindlesList.Where(x => x.ExhibitorCoreBrandId == showroomVisit.Key).ToList();
                visitedBinCollection.ForEach(x => x.VisitedDate = mostRecentVisit.Timestamp.DateTime);
            }

            // Replaces the market's previous list, so entries handed out earlier stop receiving
            // handler updates.
            cachedVisitedBrandsByMarketId[marketId] = visitedBindlesList;

            // Subscribers get the same list instance that is cached and returned, with null as the
            // second argument.
            VisitedBrandsUpdated?.Invoke(this, new DataUpdatedEventArgs<IList<VisitedBrand>>(visitedBindlesList, null));
            return cachedVisitedBrandsByMarketId[marketId];
        }

        /// <summary>
        /// Linear scan for the shown brand matching both the exhibitor core brand id and
        /// VelvizaBrandId; null when none matches.
        /// </summary>
        public Brand BrandFromVisitedBrand(VisitedBrand visitedBrand)
        {
            var brands = brandService.GetBrands(visitedBrand.MarketId);
            foreach (var brand in brands) {
                if (brand.ShownBy == null) { continue; }
                if (brand.ShownBy.ExhibitorCoreBrandId != visitedBrand.ExhibitorCoreBrandId) { continue; }
                if (brand.VelvizaBrandId != visitedBrand.VelvizaBrandId) { continue; }

                return brand;
            }
            return null;
        }

        public void Reset()
        {
            cachedVisitedBrandsByMarketId.Clear();
        }
    }
}
