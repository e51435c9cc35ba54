using PriroNia.DataStorage.Models;
using System;
using System.Collections.Generic;

namespace PriroNia.DataStorage.Events
{
    /// <summary>
    /// Event handler signature for an extended data changed event.
    /// </summary>
    /// <typeparam name="T">Type of the data.</typeparam>
    /// <param name="sender">The sender/source of the event.</param>
    /// <param name="e">Event arguments.</param>
    public delegate void DataUpdatedExEventHandler<T>(object sender, DataUpdatedExEventArgs<T> e)
        where T : Realms.IRealmObject;

    /// <summary>
    /// Event arguments for an extended data changed event.
    /// </summary>
    /// <typeparam name="T">Type of the data.</typeparam>
    public sealed class DataUpdatedExEventArgs<T> : EventArgs
        where T : Realms.IRealmObject
    {
        /// <summary>
        /// Gets the list of updated data items.
        /// </summary>
        /// <value>The updated data items.</value>
        public IList<T> UpdatedItems { get; private set; }

        /// <summary>
        /// Gets the data change details for the event.
        /// </summary>
        /// <value>The details of the data change.</value>
        public ChangeSet Changes { get; private set; }

        /// <summary>
        /// Gets the parameters that were used to determine which data items were updated.
        /// </summary>
        /// <value>The parameters used to determine the updated data items.</value>
        public object[] Parameters { get; private set; }

        /// <summary>
        /// Constructor that sets up the extended data updated event arguments.
        /// </summary>
        /// <param name="updatedItems">The data that was updated.</param>
        /// <param name="changes">The details of the data change.</param>
        /// <param name="parameters">The additional details used to retrieve the list data.</param>
        public DataUpdatedExEventArgs(IList<T> updatedItems, ChangeSet changes, object[] parameters)
        {
            // All three values are stored as given and cannot be replaced after construction.
            UpdatedItems = updatedItems;
            Changes = changes;
            Parameters = parameters;
        }
    }
}
