using PriroNia.Common.Models;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Models;
using System;
using System.Collections.Generic;

namespace PriroNia.DataStorage.Interfaces
{
    /// <summary>
    /// Market registrations for one buyer, split into active markets and past markets with a
    /// registration.
    /// </summary>
    public interface IBuyerMarketService
    {

        /// <summary>
        /// Gets the active markets.
        /// </summary>
        /// <returns>The active markets.</returns>
        /// <param name="buyerId">Buyer identifier.</param>
        IList<BuyerMarket> GetActiveMarkets(string buyerId);

        /// <summary>
        /// Determines whether there's any active market
        /// </summary>
        /// <param name="buyerId">Buyer identifier.</param>
        bool ActiveMarketExists(string buyerId, TimeSpan tolerance);

        /// <summary>
        /// Gets buyer market with registration date set
        /// </summary>
        /// <returns>List of buyer markets.</returns>
        /// <param name="buyerId">Buyer identifier.</param>
        List<BuyerMarket> GetPastMarketsWithRegistration(string buyerId);

        /// <summary>
        /// Fires whenever the active buyer markets have changed.
        /// </summary>
        event DataListUpdatedEventHandler<BuyerMarket> ActiveBuyerMarketsUpdated;

        /// <summary>
        /// Fires whenever the list of past buyer market 
        /// registrations have changed.
        /// </summary>
        event DataUpdatedEventHandler<String> BuyerPastMarketRegistrationsUpdated;

        /// <summary>
        /// Resets the service by clearing out all received documents from 
        /// the store.
        /// </summary>
        void Reset();
    }
}
