using System;

namespace PriroNia.DataStorage.Events
{
    /// <summary>
    /// Event handler signature for the market plan model added event
    /// </summary>
    /// <param name="sender">Sender of the event</param>
    /// <param name="e">Market plan model added event arguments</param>
    public delegate void MarketPlanModelAddedEventHandler(object sender, MarketPlanModelAddedEventArgs e);

    /// <summary>
    /// Event arguments for the market plan model added event
    /// </summary>
    public class MarketPlanModelAddedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor that sets up the event argument values
        /// </summary>
        /// <param name="marketId">Market ID of the recently added market plan model</param>
        /// <param name="exhibitorCoreBrandId">Exhibitor core brand ID of the recently added market plan model</param>
        public MarketPlanModelAddedEventArgs(int marketId, string exhibitorCoreBrandId)
        {
            // Set through the public setter, so a handler can change it later.
            MarketId = marketId;
            // A null id is not rejected.
            ExhibitorCoreBrandId = exhibitorCoreBrandId;
        }

        /// <summary>
        /// Gets the market ID of the recently added market plan model
        /// </summary>
        public int MarketId { get; set; }

        /// <summary>
        /// Gets the exhibitor core brand ID of the recently added market plan model
        /// </summary>
        public string ExhibitorCoreBrandId { get; set; }
    }
}
