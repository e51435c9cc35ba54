using PriroNia.DataStorage.Models;
using System;

namespace PriroNia.DataStorage.Events
{
    /// <summary>
    /// Event handler signature for the most recent showroom visit updated event
    /// </summary>
    /// <param name="sender">Sender of the event</param>
    /// <param name="e">Most recent showroom visit updated event arguments</param>
    public delegate void MostRecentShowroomVisitUpdatedEventHandler(object sender, MostRecentShowroomVisitUpdatedEventArgs e);

    /// <summary>
    /// Event arguments for the most recent showroom visit updated event
    /// </summary>
    public class MostRecentShowroomVisitUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the exhibitor market ID value updated
        /// </summary>
        public int ExhibitorMarketId { get; private set; }

        /// <summary>
        /// Gets the coreBrandId value updated
        /// </summary>
        public string ExhibitorCoreBrandId { get; private set; }

        /// <summary>
        /// Gets the MostRecentShowroomVisit value updated
        /// </summary>
        public ShowroomInfo MostRecentShowroom { get; private set; }

        /// <summary>
        /// Constructor that sets up the event argument values
        /// </summary>
        /// <param name="exhibitorMarketId">Exhibitor Market Id associated with the updated MostRecentShowroomVisit</param>
        /// <param name="exhibitorCoreBrandId">Exhibitor Core BrandId associated with the updated MostRecentShowroomVisit</param>
        /// <param name="mostRecentShowroom">The most recent showroom visit</param>
        public MostRecentShowroomVisitUpdatedEventArgs(int exhibitorMarketId, string exhibitorCoreBrandId, ShowroomInfo mostRecentShowroom)
        {
            // Values are fixed after construction.
            ExhibitorMarketId = exhibitorMarketId;
            ExhibitorCoreBrandId = exhibitorCoreBrandId;
            MostRecentShowroom = mostRecentShowroom;
        }
    }
}
