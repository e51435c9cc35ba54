using System;
using System.Collections.Generic;
using System.Linq;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using Velviza.Extensions.Realms;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Exceptions;
using PriroNia.DataStorage.Extensions;
using PriroNia.DataStorage.Helpers;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using MongoDB.Bson;

namespace PriroNia.DataStorage.Services
{
    public class MarketPlanService : BaseDataService, IMarketPlanService
    {
        private readonly IExternalLoggingService externalLoggingService;
        private readonly IPhotoAlbumService photoAlbumService;
        private readonly Dictionary<int, List<MarketPlanModel>> cachedMarketPlanModelsByMarketId;
        private readonly DisposableDictionary<int> marketPlanSubscriptionsByMarketId;

        public event MarketPlanModelAddedEventHandler MarketPlanModelAdded;
        public event DataUpdatedEventHandler<MarketPlanModel> ExistingMarketPlanModelUpdated;
        public event DataUpdatedEventHandler<MarketPlanModel> ShowroomVisitAddedToMarketPlan;

        /// <summary>
        /// A DateTime.MinValue date means "clear the schedule". Any other value replaces the
        /// schedule with one stored in UTC. Errors are written to the console only.
        /// </summary>
        public void SaveScheduleForPlan(MarketPlan marketPlan, DateTime scheduledDate)
        {
            try
            {
                var marketPlanEntity = dataSource.All<MarketPlan>()
                    .FirstOrDefault(x => x.Id == marketPlan.Id);

                var schedule = new MarketPlanSchedule();

                if (scheduledDate != DateTime.MinValue)
                {
                    // The date is converted to UTC first, so the stored offset is zero whatever
                    // the local zone is.
                    schedule.AppointmentDateTime = new DateTimeOffset(scheduledDate.ToUniversalTime());
                    schedule.CreatedOn = new DateTimeOffset(DateTime.UtcNow);

                    using (var transaction = dataSource.BeginWrite())
                    {
                        // When no stored plan matches the Id, the transaction still commits with
                        // nothing changed.
                        if (marketPlanEntity != null)
                        {
                            marketPlanEntity.Schedule = schedule;
                        }

                        transaction.Commit();
                    }

                }
                else
                {
                    using (var transaction = dataSource.BeginWrite())
                    {
                        // Returning inside the using block disposes the transaction without
                        // committing, which leaves nothing written.
                        if (marketPlanEntity.Schedule == null)
                        {
                            return;
                        }

                        // The schedule is removed from its own Realm so the linked object is
                        // deleted, not just unlinked.
                        marketPlanEntity.Schedule.Realm.Remove(marketPlanEntity.Schedule);
                        transaction.Commit();
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
        public event MarketPlanModelRemovedEventHandler MarketPlanModelRemoved;

        public MarketPlanService(IDataService dataService, IDataSource dataSource, IExternalLoggingService externalLoggingService, IDataSubscriptionProvider dataSubscriptionProvider, IServiceResolver serviceResolver,
            IPhotoAlbumService photoAlbumService) : base(dataService, dataSource, dataSubscriptionProvider, serviceResolver)
        {
            this.externalLoggingService = externalLoggingService;
            this.photoAlbumService = photoAlbumService;
            cachedMarketPlanModelsByMarketId = new Dictionary<int, List<MarketPlanModel>>();
            marketPlanSubscriptionsByMarketId = new DisposableDictionary<int>();

            var showroomService = dataService.GetShowroomService();
            showroomService.ShowroomVisitCreated += ShowroomService_ShowroomVisitCreated;
            showroomService.ShowroomNoteUpdated += ShowroomService_ShowroomNoteUpdated;
            showroomService.MostRecentShowroomVisitUpdated += ShowroomService_MostRecentShowroomVisitUpdated;
        }

        /// <summary>
        /// Subscribes for updates to the market plans for the specified marketId
        /// using the specified QueryUpdateNotification handler (with the variable
        /// parameters = marketId).
        /// </summary>
        /// <param name="marketId">Parameter for query and notification</param>
        public void InitializeMarket(int marketId)
        {
            if (!IsCacheInitializedForMarket(marketId))
            {
                InitializeMarketPlansCache(marketId);
            }
        }

        private void InitializeMarketPlansCache(int marketId)
        {
            // The order by CustomSort and then CreatedOn must match the subscription query below,
            // because change indices refer to positions in this ordering.
            var marketPlansQuery = dataSource.All<MarketPlan>().Where(plan => plan.MarketId == marketId)
                .OrderBy((plan) => plan.CustomSort)
                .ThenBy((plan) => plan.CreatedOn);
            var marketPlanModels = ConstructMarketPlanModels(marketPlansQuery);

            // Brands and photo counts are filled in before the list is cached, so readers never
            // see half-built models.
            AddBrandsBeingShown(marketId, marketPlanModels);
            // Dictionary.Add throws on a duplicate key. InitializeMarket checks first, so this
            // runs once per market until Reset.
            cachedMarketPlanModelsByMarketId.Add(marketId, marketPlanModels);

            // Notification callback requires an array of parameters
            var subscription = dataSubscriptionProvider.SubscribeForUpdates(marketPlansQuery, (args) =>
            {
                if (args.Changes != null)
                {
                    if (args.Parameters == null)
                    {
                        throw new ArgumentNullException("parameters");
                    }
                    // Parameters[0] is the marketId passed at subscription time, so one callback
                    // shape serves every market's cache.
                    var queriedMarketId = (int)args.Parameters[0];
                    var models = cachedMarketPlanModelsByMarketId[queriedMarketId];
                    // Deletions are applied before insertions and modifications, so the later
                    // indices line up with the list after the removals. They run from the highest
                    // index down, so each removal leaves the lower indices still to come in place.
                    foreach (var deletedItem in args.Changes.DeletedIndices.OrderByDescending(index => index))
                    {
                        // The model is read before RemoveAt so the removed event can still report
                        // its MarketPlanId.
                        var model = models[deletedItem];
                        models.RemoveAt(deletedItem);
                        MarketPlanModelRemoved?.Invoke(this, new MarketPlanModelRemovedEventArgs(queriedMarketId, model.MarketPlanId));
                    }
                    // New plans are wrapped and their shown brands filled in before they go into
                    // the cache, so listeners on MarketPlanModelAdded see a complete model.
                    foreach (var insertedItem in args.Changes.InsertedIndices)
                    {
                        var model = new MarketPlanModel(args.UpdatedItems[insertedItem]);
                        AddBrandsBeingShown(model);
                        models.Insert(insertedItem, model);

                        MarketPlanModelAdded?.Invoke(this, new MarketPlanModelAddedEventArgs(queriedMarketId, model.ExhibitorCoreBrandId));
                    }
                    // A modified plan gets a fresh model that replaces the cached one at the same
                    // index, rather than having the existing instance changed in place.
                    foreach (var modifiedItem in args.Changes.NewModifiedIndices)
                    {
                        var model = ConstructMarketPlanModel(args.UpdatedItems[modifiedItem]);
                        AddBrandsBeingShown(model);
                        models[modifiedItem] = model;

                        ExistingMarketPlanModelUpdated?.Invoke(this, new DataUpdatedEventArgs<MarketPlanModel>(model));
                    }
                    // On a cleared collection every cached model is removed one at a time, so a
                    // removed event is raised for each plan.
                    if (args.Changes.IsCleared)
                    {
                        // ToList copies the list because models is changed inside the loop.
                        foreach (var model in models.ToList())
                        {
                            // Remove can only fail here if the list changed between the copy and
                            // the removal, so a false result is treated as a corrupt cache.
                            if (!models.Remove(model))
                            {
                                throw new InvalidCacheStateException($"Unexpected scenario: List<MarketPlanModel>.Remove() returned false for an existing MarketPlanModel for marketId: {queriedMarketId}");
                            }
                            MarketPlanModelRemoved?.Invoke(this, new MarketPlanModelRemovedEventArgs(queriedMarketId, model.MarketPlanId));
                        }
                    }
                }
            }, marketId);

            // The subscription is kept per market so Reset can dispose it. Dropping it would stop
            // cache updates.
            marketPlanSubscriptionsByMarketId.Add(marketId, subscription);
        }

        private bool IsCacheInitializedForMarket(int marketId)
        {
            return cachedMarketPlanModelsByMarketId.ContainsKey(marketId);
        }

        /// <summary>
        /// Throws when the cache state for marketId differs from expectedInitializedState. The
        /// message wording is chosen from the expected state.
        /// </summary>
        private void ThrowIfInvalidCacheState(int marketId, bool expectedInitializedState)
        {
            if (IsCacheInitializedForMarket(marketId) != expectedInitializedState)
            {
                var expectedStateString = expectedInitializedState ? "was not" : "was";
                throw new InvalidCacheStateException($"Unexpected scenario: cache {expectedStateString} already initialized for the market with id: {marketId}.");
            }
        }

        /// <summary>
        /// Recomputes photo counts only for cached plans of the affected brand. Markets that are
        /// not cached are ignored.
        /// </summary>
        private void ShowroomService_MostRecentShowroomVisitUpdated(object sender, MostRecentShowroomVisitUpdatedEventArgs e)
        {
            var marketId = e.ExhibitorMarketId;
            if (cachedMarketPlanModelsByMarketId.ContainsKey(marketId))
            {
                // Recalculate the "photo count"
                var brandPhotoCountHelper = new BrandPhotoCountHelper(dataService, marketId, photoAlbumService);
                foreach (var marketPlanModel in cachedMarketPlanModelsByMarketId[marketId])
                {
                    if (marketPlanModel.ExhibitorCoreBrandId == e.ExhibitorCoreBrandId)
                    {
                        marketPlanModel.PhotoCount = brandPhotoCountHelper.GetBrandPhotoCount(marketPlanModel.ExhibitorCoreBrandId);
                    }
                }
            }
        }

        /// <summary>
        /// Listens for showroom visit updates that can result in the
        /// creation or modification of a market plan. MarketPlan may not
        /// yet exist for the brand from the specified ShowroomVisit.
        /// MarketPlan may already exist for either the brand, showroom visit,
        /// both, or neither.
        /// </summary>
        /// <param name="sender">Event Source (showroom service)</param>
        /// <param name="args">EventArgs: user id, showroom visit</param>
        private void ShowroomService_ShowroomVisitCreated(object sender, DataUpdatedEventArgs<ShowroomVisit> args)
        {
            // Visits without a buyer id are ignored, so no plan is created for them.
            if (args != null && args.BuyerId != null)
            {
                AddBrandAndShowroomVisitToMarketPlan(args.BuyerId, args.DataUpdated.MarketId, args.DataUpdated.ExhibitorCoreBrandId, args.DataUpdated);
            }
        }

        /// <summary>
        /// Listens for brand updates that can result in the
        /// creation or modification of a market plan. MarketPlan
        /// may or may not already include the brand.
        /// </summary>
        /// <param name="sender">Event Source (showroom service)</param>
        /// <param name="args">EventArgs: user id, brand</param>
        private void ShowroomService_ShowroomNoteUpdated(object sender, ShowroomNoteUpdatedEventArgs args)
        {
            if (args.Brand != null)
            {
                // Adds the brand only when no plan exists yet for the exhibitor showing it.
                // GetMarketPlan throws if the market is not cached.
                var marketPlanForBrand = GetMarketPlan(args.Brand.MarketId, args.Brand.ShownBy.ExhibitorCoreBrandId);
                if (marketPlanForBrand != null)
                {
                    // Do not add to market plan here... Market plans should only be added when:
                    // Showroom Visit is added
                    // Brand is added
                    return;
                }
                AddBrandToMarketPlan(args.BuyerId, args.Brand.MarketId, args.Brand);
            }
        }

        /// <summary>
        /// Returns the List of MarketPlanModels previously cached for the specified marketId.
        /// Throws an InvalidCacheStateException if the cache has not been initialized for the marketId.
        /// </summary>
        /// <param name="marketId">Market Id</param>
        /// <returns>List of cached MarketPlanModel objects</returns>
        public IList<MarketPlanModel> GetMarketPlans(int marketId)
        {
            ThrowIfInvalidCacheState(marketId, true);

            return cachedMarketPlanModelsByMarketId[marketId];
        }

        public MarketPlanModel GetMarketPlan(int marketId, string exhibitorCoreBrandId)
        {
            ThrowIfInvalidCacheState(marketId, true);

            foreach (var marketPlanModel in cachedMarketPlanModelsByMarketId[marketId])
            {
                if (marketPlanModel.ExhibitorCoreBrandId == exhibitorCoreBrandId)
                {
                    return marketPlanModel;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for a null brand, a duplicate brand or a missing exhibitor record.
        /// Otherwise it returns the updated or newly created model.
        /// </summary>
        public MarketPlanModel AddBrandToMarketPlan(string buyerId, int marketId, Brand brand)
        {
            if (brand == null)
            {
                return null;
            }
            // brand.ShownBy must be checked for null here
            // because we need to account for a user
            // manually adding a showroom (hitting the + icon).
            // brands will get addded to the market plan in a user manually adds a showroom, but we need to get that
            // brand added to their market plan.
            ObjectId? brandIdForExhibitor = null;
            // Only a brand shown by an exhibitor can join an existing plan. Its id is also stored
            // on a new plan.
            if (brand.IsBrandShownbyAnyExhibitor())
            {
                // There already exists a market plan for this exhibitor, add the brand
                var marketPlan = GetMarketPlan(marketId, brand.ShownBy.ExhibitorCoreBrandId);
                if (marketPlan != null && marketPlan.MarketPlan != null)
                {
                    return AddBrandToMarketPlanModel(marketPlan, brand);
                }
                brandIdForExhibitor = brand.Id;
            }
            // otherwise create a new market plan
            return PersistMarketPlanForBrand(buyerId, marketId, brand.ShownBy?.ExhibitorCoreBrandId, null, brandIdForExhibitor);
        }

        /// <summary>
        /// Writes each model's SortOrder to CustomSort in one transaction, so a failure saves none
        /// of the values. Models without a stored plan are skipped.
        /// </summary>
        public void SaveMarketPlanCustomSort(IList<MarketPlanModel> marketPlanModels)
        {
            try
            {
                using (var transaction = dataSource.BeginWrite())
                {
                    foreach (var model in marketPlanModels)
                    {
                        if (model.MarketPlan != null)
                        {
                            model.MarketPlan.CustomSort = model.SortOrder;
                        }
                    }
                    transaction.Commit();
                }
            }
            catch (Exception e)
            {
                externalLoggingService.RecordHandledException(e);
            }
        }

        public bool RemoveBrandFromMarketPlan(MarketPlanModel marketPlanModel, Brand brand)
        {
            // Null inputs, or a brand without ShownBy, return false and change nothing.
            if (marketPlanModel == null || marketPlanModel.MarketPlan == null || brand == null || brand.ShownBy == null)
            {
                return false;
            }
            // When the brand belongs to the plan's own exhibitor but is no longer shown by any
            // exhibitor, the whole plan is deleted.
            if ((marketPlanModel.ExhibitorCoreBrandId == brand.ShownBy.ExhibitorCoreBrandId) && !brand.IsBrandShownbyAnyExhibitor())
            {
                // Remove entire market plan (from showroom visit)
                return RemoveMarketPlanItem(marketPlanModel);
            }
            else
            {
                // Remove brand from market plan (from brand)
                var brandRemoved = RemoveBrandFromMarketPlanModel(marketPlanModel, brand);
                if (!brandRemoved)
                {
                    return false;
                }
                // True when the plan still holds brands. Once the last brand is gone, the result
                // depends on deleting the plan itself.
                return marketPlanModel.MarketPlan == null || marketPlanModel.MarketPlan.Brands.Count != 0 || RemoveMarketPlanItem(marketPlanModel);
            }
        }

        /// <summary>
        /// Deletes the stored plan. The cached model is dropped later, through the subscription
        /// callback. Returns false when the model has no stored plan or the write fails.
        /// </summary>
        public bool RemoveMarketPlanItem(MarketPlanModel marketPlanModel)
        {
            if (marketPlanModel.MarketPlan == null)
            {
                return false;
            }
            try
            {
                using (var transaction = dataSource.BeginWrite())
                {
                    dataSource.Remove(marketPlanModel.MarketPlan);
                    transaction.Commit();
                }
                // Analytics is tracked only after a successful commit.
                GetAnalyticsService().TrackEvent(null, "market plan item removed", "exhibitor core brand id", marketPlanModel.ExhibitorCoreBrandId);
                return true;
            }
            catch (Exception e)
            {
                externalLoggingService.RecordHandledException(e);
            }
            return false;
        }

        /// <summary>
        /// Disposes all subscriptions and empties the cache. Each market must then be initialized
        /// again before GetMarketPlans or GetMarketPlan, or they throw.
        /// </summary>
        public void Reset()
        {
            marketPlanSubscriptionsByMarketId.DisposeAndRemoveAll();
            cachedMarketPlanModelsByMarketId.Clear();
        }

        /// <summary>
        /// Updates the list of Brands associated with the MarketPlans
        /// in the specified List. The list elements are updated in place.
        /// </summary>
        /// <param name="marketId">Market Id</param>
        /// <param name="marketPlanModels">List of MarketPlanModel</param>
        private void AddBrandsBeingShown(int marketId, IList<MarketPlanModel> marketPlanModels)
        {
            // The helper is built once per market and reused for every model in the list.
            var brandPhotoCountHelper = new BrandPhotoCountHelper(dataService, marketId, photoAlbumService);

            foreach (var marketPlanModel in marketPlanModels)
            {
                AddBrandsBeingShown(marketPlanModel);
                marketPlanModel.PhotoCount = brandPhotoCountHelper.GetBrandPhotoCount(marketPlanModel.ExhibitorCoreBrandId);
            }
        }

        /// <summary>
        /// Updates the list of Brands associated with the specified MarketPlan.
        /// </summary>
        /// <param name="marketPlanModel">MarketPlanModel</param>
        private void AddBrandsBeingShown(MarketPlanModel marketPlanModel)
        {
            if (marketPlanModel == null || marketPlanModel.MarketPlan == null)
            {
                return;
            }
            // The list is cleared first, so calling this again rebuilds the brands rather than
            // adding duplicates.
            marketPlanModel.BrandsBeingShown.Clear();
            foreach (var brandId in marketPlanModel.MarketPlan.Brands)
            {
                // LINQ doesn't work with Realms query on referenced data 
                // see https://stackoverflow.com/questions/36188250/c-sharp-linq-queries-on-realm-data-arent-working-correctly
                var matchingBrand = dataSource.All<Brand>().FirstOrDefault(b => b.Id == brandId);
                // Brand ids with no stored Brand, and brands no exhibitor shows, are left out.
                if (matchingBrand != null && matchingBrand.IsBrandShownbyAnyExhibitor())
                {
                    // These brands are not marketted by an independent agent.
                    // They are currently shown by an exhibitor at the market.
                    marketPlanModel.BrandsBeingShown.Add(matchingBrand);
                }
            }
        }

        /// <summary>
        /// If a marketPlan exists for the brand in the showroom visit, then the showroom visit
        /// is added to that marketPlan. Otherwise a new one is created for the specified
        /// userId. The data source is updated immediately.
        /// 
        /// Caller must handle exceptions associated with showroom visit persistence.
        /// </summary>
        /// <param name="buyerId">User</param>
        /// <param name="marketId">Market Id</param>
        /// <param name="exhibitorCoreBrandId">Exhibitor Core Brand Id key</param>
        /// <param name="showroomVisit">Velviza ShowroomVisit</param>
        private void AddBrandAndShowroomVisitToMarketPlan(string buyerId, int marketId, string exhibitorCoreBrandId, ShowroomVisit showroomVisit)
        {
            // Throws if the market cache is not initialized. A missing plan leads to a new one
            // being created with this visit.
            MarketPlanModel marketPlanModel = GetMarketPlan(marketId, exhibitorCoreBrandId);

            if (marketPlanModel != null)
            {
                if (showroomVisit != null)
                {
                    if (marketPlanModel.MarketPlan != null)
                    {
                        // A visit that is already linked is not added again, so no duplicate
                        // events or analytics are raised.
                        if (IsShowroomVisitPresent(marketPlanModel.MarketPlan.ShowroomVisits, showroomVisit))
                        {
                            return;
                        }
                        using (var transaction = dataSource.BeginWrite())
                        {
                            marketPlanModel.AddShowroomVisit(showroomVisit);
                            transaction.Commit();
                            // The event is raised inside the using block, after Commit, so
                            // listeners see committed data.
                            ShowroomVisitAddedToMarketPlan?.Invoke(this, new DataUpdatedEventArgs<MarketPlanModel>(marketPlanModel));
                            GetAnalyticsService().TrackEvent(null, "showroom visit added to market plan item", "brand exhibitor core brand id", exhibitorCoreBrandId);
                        }
                    }
                }
            }
            else
            {
                // No market plan, create one
                PersistMarketPlanForBrand(buyerId, marketId, exhibitorCoreBrandId, showroomVisit, null);
            }
        }

        /// <summary>
        /// Matches by Id, not by reference, because the same visit can come back as different
        /// objects.
        /// </summary>
        private bool IsShowroomVisitPresent(IList<ShowroomVisit> showroomVisits, ShowroomVisit showroomVisit)
        {
            if (showroomVisit == null)
            {
                return false;
            }
            // Do not use LINQ here for Realm item contains
            foreach (var visit in showroomVisits)
            {
                if (visit.Id == showroomVisit.Id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Persists a new market plan for the user and returns the wrapper object.
        /// Caller must handle exceptions associated with showroom visit persistence.
        /// </summary>
        /// <param name="buyerId">User</param>
        /// <param name="marketId">Market Id</param>
        /// <param name="exhibitorCoreBrandId">Exhibitor Core Brand Id key</param>
        /// <param name="showroomVisit">Showroom Visit</param>
        /// <param name="brandIdForExhibitor">Id of the Velviza Brand</param>
        /// <returns>MarketPlanModel</returns>
        private MarketPlanModel PersistMarketPlanForBrand(string buyerId, int marketId, string exhibitorCoreBrandId, ShowroomVisit showroomVisit, ObjectId? brandIdForExhibitor)
        {
            // Without an ExhibitorInfo record for this market and brand, no plan is created and
            // null is returned.
            var exhibitorInfo = dataSource.All<ExhibitorInfo>().Where(exhibitorInfo => (exhibitorInfo.MarketId == marketId) && (exhibitorInfo.ExhibitorCoreBrandId == exhibitorCoreBrandId)).FirstOrDefault();
            if (exhibitorInfo == null)
            {
                return null;
            }
            else
            {
                MarketPlan marketPlan = null;
                MarketPlanModel resultModel = null;
                try
                {
                    using (var transaction = dataSource.BeginWrite())
                    {
                        // The sort value is computed inside the write, from the cached plans. This
                        // needs the market cache to be initialized.
                        var customSortValueForNewMarketPlanItem = GetCustomSortValueForNewMarketPlanItem(marketId);
                        marketPlan = new MarketPlan
                        {
                            Id = ObjectId.GenerateNewId(),
                            MarketId = marketId,
                            Exhibitor = exhibitorInfo,
                            BuyerId = buyerId,
                            CustomSort = customSortValueForNewMarketPlanItem,
                            CreatedOn = new DateTimeOffset(DateTime.UtcNow)
                        };
                        if (showroomVisit != null)
                        {
                            marketPlan.ShowroomVisits.Add(showroomVisit);
                        }
                        if (brandIdForExhibitor != null)
                        {
                            // Create a new market plan and add a brand because a user scanned the QR code for a brand from:
                            // - Brand section (the + icon - create a new market plan for this brand)
                            marketPlan.Brands.Add(brandIdForExhibitor.Value);
                        }

                        dataSource.Add(marketPlan);
                        transaction.Commit();

                        // The returned model is built here. The cache gets its own copy through
                        // the subscription callback.
                        resultModel = new MarketPlanModel(marketPlan);
                        AddBrandsBeingShown(resultModel);
                        GetAnalyticsService().TrackEvent(null, "brand added to market plan", "brand exhibitor core brand id", exhibitorCoreBrandId);
                    }
                }
                catch (Exception e)
                {
                    // Persistence errors are logged and turned into a null result rather than
                    // thrown.
                    externalLoggingService.RecordHandledException(e);
                    return null;
                }
                return resultModel;
            }
        }

        private MarketPlanModel AddBrandToMarketPlanModel(MarketPlanModel marketPlanModel, Brand brand)
        {
            if (marketPlanModel == null || marketPlanModel.MarketPlan == null || brand == null)
                return null;

            // A brand already on the plan gives null, and nothing is written.
            foreach (var brandId in marketPlanModel.MarketPlan.Brands)
            {
                if (brandId == brand.Id)
                    return null;
            }
            using (var transaction = dataSource.BeginWrite())
            {
                // Update a market plan and add a brand because a user scanned the QR code for a brand from: 
                // - Showroom visit (Camera icon)
                marketPlanModel.MarketPlan.Brands.Add(brand.Id);
                transaction.Commit();

                // Shown brands are rebuilt after the commit, so the event carries the new brand
                // list.
                AddBrandsBeingShown(marketPlanModel);
                ExistingMarketPlanModelUpdated?.Invoke(this, new DataUpdatedEventArgs<MarketPlanModel>(marketPlanModel));
                GetAnalyticsService().TrackEvent(null, "showroom visit added to market plan item", "brand added to existing market plan item", marketPlanModel.ExhibitorCoreBrandId);
            }
            return marketPlanModel;
        }

        private bool RemoveBrandFromMarketPlanModel(MarketPlanModel marketPlanModel, Brand brand)
        {
            if (marketPlanModel == null || marketPlanModel.MarketPlan == null || brand == null)
            {
                return false;
            }
            // A plan with no brands counts as already done, so the caller goes on to delete the
            // plan.
            if (marketPlanModel.MarketPlan.Brands.Count == 0)
            {
                return true;
            }
            foreach (var brandId in marketPlanModel.MarketPlan.Brands)
            {
                if (brandId == brand.Id)
                {
                    // Remove brand from the market plan
                    using (var transaction = dataSource.BeginWrite())
                    {
                        // The method returns right after this removal, so the list is not
                        // enumerated again after the change.
                        marketPlanModel.MarketPlan.Brands.Remove(brandId);
                        transaction.Commit();
                        AddBrandsBeingShown(marketPlanModel);
                        ExistingMarketPlanModelUpdated?.Invoke(this, new DataUpdatedEventArgs<MarketPlanModel>(marketPlanModel));
                        GetAnalyticsService().TrackEvent(null, "showroom visit added to market plan item", "brand removed from existing market plan item", marketPlanModel.ExhibitorCoreBrandId);
                    }
                    // Only the first matching brand id is removed.
                    return true;
                }
            }
            return false;
        }

        private int GetCustomSortValueForNewMarketPlanItem(int marketId)
        {
            int highestCustomSortValue = 0;
            foreach (var marketPlanModel in GetMarketPlans(marketId))
            {
                if (marketPlanModel.MarketPlan == null)
                {
                    continue;
                }
                if (marketPlanModel.MarketPlan.CustomSort > highestCustomSortValue)
                {
                    highestCustomSortValue = marketPlanModel.MarketPlan.CustomSort;
                }
            }
            // Returns one more than the highest stored sort value, so a new plan lands after the
            // others. A highest value of 4 gives 5. When no plan has a positive value, the result
            // stays 0 rather than 1.
            return highestCustomSortValue == 0 ? 0 : highestCustomSortValue + 1;
        }

        /// <summary>
        /// Returns null for plans whose exhibitor or main brand is missing, so those plans never
        /// enter the cache.
        /// </summary>
        private MarketPlanModel ConstructMarketPlanModel(MarketPlan marketPlan)
        {
            MarketPlanModel marketPlanModel = null;
            // Invalid market plans are created when users scan the QR codes for exhibitors that do not have
            // exhibitor info records. Only plans whose exhibitor has a main brand reach the cache.
            if (marketPlan.Exhibitor != null && marketPlan.Exhibitor.MainBrand != null)
            {
                var photoCount = 0;
                foreach (var showroomVisit in marketPlan.ShowroomVisits)
                {
                    foreach (var showroomPhoto in showroomVisit.Photos)
                    {
                        // Only photos whose image file still exists are counted. A visit with two
                        // photos and one missing file adds 1.
                        if (photoAlbumService.ImageExists(showroomPhoto.PhotoUri))
                        {
                            photoCount++;
                        }
                    }
                }

                marketPlanModel = new MarketPlanModel(marketPlan)
                {
                    PhotoCount = photoCount,
                    ScheduledDate = marketPlan.Schedule?.AppointmentDateTime.ToString() ?? string.Empty,
                    ScheduleDateTime = marketPlan.Schedule?.AppointmentDateTime?.DateTime,
                };
            }
            return marketPlanModel;
        }

        /// <summary>
        /// Constructs objects that wrap the MarketPlan model objects, along with the
        /// count of existing photos from the showroom visits of each marketPlan.
        /// </summary>
        /// <param name="marketPlansQuery">Velviza MarketPlan Realm query</param>
        /// <returns>List of MarketPlanModel</returns>
        private List<MarketPlanModel> ConstructMarketPlanModels(IQueryable<MarketPlan> marketPlansQuery)
        {
            var marketPlanItemModels = new List<MarketPlanModel>();
            foreach (var marketPlan in marketPlansQuery)
            {
                var marketPlanModel = ConstructMarketPlanModel(marketPlan);
                if (marketPlanModel != null)
                {
                    marketPlanItemModels.Add(marketPlanModel);
                }
            }
            return marketPlanItemModels;
        }
    }
}
