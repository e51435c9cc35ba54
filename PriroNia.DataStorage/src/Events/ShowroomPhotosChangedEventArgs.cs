using PriroNia.DataStorage.Models;
using System;
using System.Collections.Generic;

namespace PriroNia.DataStorage.Events
{
    /// <summary>
    /// Event handler signature for the showroom photos updated event
    /// </summary>
    /// <param name="sender">Sender of the event</param>
    /// <param name="e">Showroom photos updated event arguments</param>
    public delegate void ShowroomPhotosChangedEventHandler(object sender, ShowroomPhotosChangedEventArgs e);

    /// <summary>
    /// Event arguments for the showroom photos updated event
    /// </summary>
    public class ShowroomPhotosChangedEventArgs : EventArgs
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
        /// Gets the list of showroom photos updated
        /// </summary>
        public IList<ShowroomPhotoModel> Photos { get; private set; }

        /// <summary>
        /// Constructor that sets up the event argument values
        /// </summary>
        /// <param name="exhibitorMarketId">Exhibitor Market Id associated with the updated photos</param>
        /// <param name="exhibitorCoreBrandId">Exhibitor Core BrandId associated with the updated photos</param>
        /// <param name="photos">List of showroom photos updated</param>
        public ShowroomPhotosChangedEventArgs(int exhibitorMarketId, string exhibitorCoreBrandId, IList<ShowroomPhotoModel> photos)
        {
            // The list is kept by reference; the values cannot be replaced after construction.
            ExhibitorMarketId = exhibitorMarketId;
            ExhibitorCoreBrandId = exhibitorCoreBrandId;
            Photos = photos;
        }
    }
}
