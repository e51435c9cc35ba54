using System;

namespace PriroNia.DataStorage.Events
{
    /// <summary>
    /// Event handler signature for the photo note updated event
    /// </summary>
    /// <param name="sender">Sender of the event</param>
    /// <param name="e">Photo note updated event arguments</param>
    public delegate void PhotoNoteUpdatedEventHandler(object sender, PhotoNoteUpdatedEventArgs e);

    /// <summary>
    /// Event arguments for the photo note updated event
    /// </summary>
    public class PhotoNoteUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the market ID value for the photo note updated
        /// </summary>
        public int MarketId { get; }

        /// <summary>
        /// Gets the exhibitorCoreBrandId value for the photo note updated
        /// </summary>
        public string ExhibitorCoreBrandId { get; }

        /// <summary>
        /// Get the Photo ID value for the photo note updated
        /// </summary>
        public string PhotoId { get; }

        /// <summary>
        /// Gets the updated Note value
        /// </summary>
        public string UpdatedNote { get; }

        /// <summary>
        /// Constructor that sets up the event argument values
        /// </summary>
        /// <param name="marketId">Market Id of the updated photo note</param>
        /// <param name="exhibitorCoreBrandId">Exhibitor CoreBrandId of the updated photo note</param>
        /// <param name="photoId">Photo Id of the updated photo note</param>
        /// <param name="updatedNote">Updated note value</param>
        public PhotoNoteUpdatedEventArgs(int marketId, string exhibitorCoreBrandId, string photoId, string updatedNote)
        {
            // Stored as given without validation.
            MarketId = marketId;
            ExhibitorCoreBrandId = exhibitorCoreBrandId;
            PhotoId = photoId;
            UpdatedNote = updatedNote;
        }
    }
}
