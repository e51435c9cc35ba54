using PriroNia.DataStorage.Services;
using System;

namespace PriroNia.DataStorage.Events
{
    /// <summary>
    /// Event handler signature for background service created event
    /// </summary>
    /// <param name="sender">Sender of the event</param>
    /// <param name="e">Background service created event arguments</param>
    public delegate void BackgroundServiceCreatedEventHandler(object sender, BackgroundServiceCreatedEventArgs e);

    /// <summary>
    /// Event arguments for creation of <see cref="BaseDataService"/> service instance
    /// </summary>
    public class BackgroundServiceCreatedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor that sets up the event arguments
        /// </summary>
        /// <param name="backgroundService"></param>
        public BackgroundServiceCreatedEventArgs(BaseDataService backgroundService)
        {
            // Stored as given; null is not rejected.
            BackgroundService = backgroundService;
        }

        /// <summary>
        /// Gets the background service that is created
        /// </summary>
        public BaseDataService BackgroundService { get; }
    }
}
