using EvsaVia.OblaDor.Shared.Realm;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Models;
using System;
using System.Collections.Generic;

namespace PriroNia.DataStorage.Interfaces
{
    /// <summary>
    /// Market plan per market. InitializeMarket is the step that prepares the service for a given
    /// market id.
    /// </summary>
    public interface IMarketPlanService
    {

        /// <summary>
        /// Initializes the service for the market.
        /// </summary>
        /// <param name="marketId">Market identifier.</param>
        void InitializeMarket(int marketId);

        /// <summary>
        /// Gets all market plan models.
        /// </summary>
        /// <returns>The market plan models.</returns>
        /// <param name="marketId">Market identifier.</param>
        IList<MarketPlanModel> GetMarketPlans(int marketId);

        /// <summary>
        /// Gets single market plan model.
        /// </summary>
        /// <returns>The market plan model.</returns>
        /// <param name="marketId">Market identifier.</param>
        /// <param name="exhibitorCoreBrandId">Exhibitor Core Brand identifier.</param>
        MarketPlanModel GetMarketPlan(int marketId, string exhibitorCoreBrandId);

        /// <summary>
        /// Adds the specified brand to the market plan, creating one if it 
        /// doesn't exist.
        /// </summary>
        /// <returns>Existing or new MarketPlanModel for the specified brand</returns>
        /// <param name="buyerId">Buyer Identifier</param>
        /// <param name="marketId">Market id.</param>
        /// <param name="brand">Brand.</param>
        MarketPlanModel AddBrandToMarketPlan(string buyerId, int marketId, Brand brand);

        /// <summary>
        /// Stores the order of the given list as the user's custom sort. The list order is the
        /// input.
        /// </summary>
        void SaveMarketPlanCustomSort(IList<MarketPlanModel> marketPlanModels);

        /// <summary>
        /// Removes a specific brand from the market plan.
        /// </summary>
        /// <returns>Whether or not the brand was removed</returns>
        /// <param name="marketPlanModel"></param>
        /// <param name="brand"></param>
        bool RemoveBrandFromMarketPlan(MarketPlanModel marketPlanModel, Brand brand);

        /// <summary>
        /// Removes MarketPlanModel item from market plan. 
        /// </summary>
        /// <returns>Whether or not the item was removed</returns>
        /// <param name="marketPlanModel">Market plan model.</param>
        bool RemoveMarketPlanItem(MarketPlanModel marketPlanModel);

        /// <summary>
        /// Triggered whenever a new item is added to the market plan.
        /// </summary>
        event MarketPlanModelAddedEventHandler MarketPlanModelAdded;

        /// <summary>
        /// Fires whenever en existing item was modified in the market plan
        /// </summary>
        event DataUpdatedEventHandler<MarketPlanModel> ExistingMarketPlanModelUpdated;

        /// <summary>
        /// Fires whenever an item is removed from the market plan
        /// </summary>
        event MarketPlanModelRemovedEventHandler MarketPlanModelRemoved;

        /// <summary>
        /// Triggered whenever a showroom visit was added to an exhibitor already in market plan
        /// </summary>
        event DataUpdatedEventHandler<MarketPlanModel> ShowroomVisitAddedToMarketPlan;

        /// <summary>
        /// Resets the service by clearing out all received documents from 
        /// the store.
        /// </summary>
        void Reset();

        /// <summary>
        /// Saves the schedule for plan.
        /// </summary>
        /// <param name="marketPlan">Market plan.</param>
        /// <param name="scheduledDate">Scheduled date - date best users for user to attend</param>
        void SaveScheduleForPlan(MarketPlan marketPlan, DateTime scheduledDate);

    }
}
