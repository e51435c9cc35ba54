using System;

namespace PriroNia.DataStorage.Events
{
    /// <summary>
    /// Event handler signature for the market plan model removed event
    /// </summary>
    /// <param name="sender">Sender of the event</param>
    /// <param name="args">Market plan model removed event arguments</param>
    public delegate void MarketPlanModelRemovedEventHandler(object sender, MarketPlanModelRemovedEventArgs args);

    /// <summary>
    /// Event arguments for the market plan model removed event
    /// </summary>
    public class MarketPlanModelRemovedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the market ID of the recently removed market plan model
        /// </summary>
        public int MarketId { get; }

        /// <summary>
        /// Gets or sets the market plan ID of the recently removed market plan model
        /// </summary>
        public string MarketPlanId { get; set; }

        /// <summary>
        /// Constructs a new MarketPlanModelRemovedEventArgs with the specified market ID and market plan ID
        /// </summary>
        /// <param name="marketId">Market plan model MarketId</param>
        /// <param name="marketPlanId">Market plan model being deleted</param>
        public MarketPlanModelRemovedEventArgs(int marketId, string marketPlanId)
        {
            // Both values are stored without validation.
            MarketId = marketId;
            MarketPlanId = marketPlanId;
        }
    }
}
