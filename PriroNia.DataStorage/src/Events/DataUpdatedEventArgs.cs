using System;

namespace PriroNia.DataStorage.Events
{
    /// <summary>
    /// Event handler signature for a data changed event
    /// </summary>
    /// <typeparam name="T">Type of the data</typeparam>
    /// <param name="sender">Sender of the event</param>
    /// <param name="args">Data updated event arguments</param>
    public delegate void DataUpdatedEventHandler<T>(object sender, DataUpdatedEventArgs<T> args);

    /// <summary>
    /// Event arguments for a data changed event
    /// </summary>
    /// <typeparam name="T">Type of the data</typeparam>
    public class DataUpdatedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Constructor that sets up the event arguments
        /// </summary>
        /// <param name="dataUpdated">Data that was updated</param>
        /// <param name="buyerId"></param>
        public DataUpdatedEventArgs(T dataUpdated, string buyerId = null)
        {
            // The buyer id stays null when the caller does not give one.
            DataUpdated = dataUpdated;
            BuyerId = buyerId;
        }

        /// <summary>
        /// Gets the data that was updated
        /// </summary>
        /// <value>The data updated</value>
        public T DataUpdated { get; set; }

        /// <summary>
        /// The buyer id for which the data is updated
        /// </summary>
        /// <value>The appropriate buyer id</value>
        public string BuyerId { get; set; }
    }
}
