using EvsaVia.OblaDor.Shared.Realm.Brand;
using System;

namespace PriroNia.DataStorage.Events
{
    /// <summary>
    /// Event handler signature for the showroom note updated event
    /// </summary>
    /// <param name="sender">Sender of the event</param>
    /// <param name="e">Note update time event arguments</param>
    public delegate void ShowroomNoteUpdatedEventHandler(object sender, ShowroomNoteUpdatedEventArgs e);

    /// <summary>
    /// Event arguments for the showroom note updated event
    /// </summary>
    public class ShowroomNoteUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the buyer id value for the note updated
        /// </summary>
        public string BuyerId { get; }

        /// <summary>
        /// Gets the brand value for the note updated
        /// </summary>
        public Brand Brand { get; }

        /// <summary>
        /// Gets the updated Note value
        /// </summary>
        public string UpdatedNote { get; }

        /// <summary>
        /// Constructor that sets up the event argument values
        /// </summary>
        /// <param name="buyerId">BuyerId for the updated note</param>
        /// <param name="brand">Brand for the updated note</param>
        /// <param name="updatedNote">Updated note value</param>
        public ShowroomNoteUpdatedEventArgs(string buyerId, Brand brand, string updatedNote)
        {
            // All three values are read-only after construction.
            BuyerId = buyerId;
            Brand = brand;
            UpdatedNote = updatedNote;
        }
    }
}
