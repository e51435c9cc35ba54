using PriroNia.DataStorage.Models;
using System;
using System.Collections.Generic;

namespace PriroNia.DataStorage.Events
{
    /// <summary>
    /// Event handler signature for the recent showrooms updated event
    /// </summary>
    /// <param name="sender">Sender of the event</param>
    /// <param name="e">Recent showrooms updated event arguments</param>
    public delegate void RecentShowroomsUpdatedEventHandler(object sender, RecentShowroomsUpdatedEventArgs e);

    /// <summary>
    /// Event arguments for the recent showrooms updated event
    /// </summary>
    public class RecentShowroomsUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the updated RecentShowroom items
        /// </summary>
        public IList<ShowroomInfo> UpdatedRecentShowrooms { get; private set; }

        /// <summary>
        /// Gets the market id value updated
        /// </summary>
        public int MarketId { get; set; }

        /// <summary>
        /// Constructor that sets up the event argument values
        /// </summary>
        /// <param name="marketId">Market Id for which updated RecentShowrooms are referring to</param>
        /// <param name="updatedRecentShowrooms">Updated RecentShowroom items</param>
        public RecentShowroomsUpdatedEventArgs(int marketId, IList<ShowroomInfo> updatedRecentShowrooms)
        {
            // The list is kept by reference, not copied.
            MarketId = marketId;
            UpdatedRecentShowrooms = updatedRecentShowrooms;
        }
    }
}
