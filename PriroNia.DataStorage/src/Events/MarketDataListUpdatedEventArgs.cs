using System.Collections.Generic;

namespace PriroNia.DataStorage.Events
{
    /// <summary>
    /// Event handler signature for a data changed event
    /// </summary>
    /// <typeparam name="T">Type of the data</typeparam>
    /// <param name="sender">Sender of the event</param>
    /// <param name="args">Data updated event arguments</param>
    public delegate void MarketDataListUpdatedEventHandler<T>(object sender, MarketDataListUpdatedEventArgs<T> args);

    /// <summary>
    /// Event arguments for a data updated event
    /// </summary>
    /// <typeparam name="T">Type of the data</typeparam>
    public class MarketDataListUpdatedEventArgs<T> : DataListUpdatedEventArgs<T>
    {
        /// <summary>
        /// Constructor that sets up the event arguments
        /// </summary>
        /// <param name="marketId">MarketId to which the data updated belongs</param>
        /// <param name="dataList">Data that was updated</param>
        public MarketDataListUpdatedEventArgs(int marketId, IList<T> dataList) : base(dataList)
        {
            // The list is passed to the base constructor; only the market id is stored here.
            MarketId = marketId;
        }

        /// <summary>
        /// Gets the MarketId to which the data updated belongs
        /// </summary>
        /// <value>The MarketId of the updated data items</value>
        public int MarketId { get; private set; }
    }
}
