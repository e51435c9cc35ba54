using System;
using System.Collections.Generic;

namespace PriroNia.DataStorage.Events
{
    /// <summary>
    /// Event handler signature for a data changed event
    /// </summary>
    /// <typeparam name="T">Type of the data</typeparam>
    /// <param name="sender">Sender of the event</param>
    /// <param name="args">Data updated event arguments</param>
    public delegate void DataListUpdatedEventHandler<T>(object sender, DataListUpdatedEventArgs<T> args);

    /// <summary>
    /// Event arguments for a data changed event
    /// </summary>
    /// <typeparam name="T">Type of the data</typeparam>
    public class DataListUpdatedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Constructor that sets up the event arguments
        /// </summary>
        /// <param name="dataList">Data that was updated</param>
        public DataListUpdatedEventArgs(IList<T> dataList)
        {
            // The list is kept by reference, so later changes to it are visible to handlers.
            DataList = dataList;
        }

        /// <summary>
        /// Gets the list of data that was updated
        /// </summary>
        /// <value>The updated data items</value>
        public IList<T> DataList { get; private set; }
    }
}
