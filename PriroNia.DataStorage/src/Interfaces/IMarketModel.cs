using System;
using PriroNia.DataStorage.Models;
using Xamarin.Essentials;

namespace PriroNia.DataStorage.Interfaces
{
    /// <summary>
    /// Shared context for market screens. It carries the active BuyerMarket plus the data and
    /// analytics services, so a page model needs no separate lookups.
    /// </summary>
    public interface IMarketModel
    {
        /// <summary>
        /// Gets or sets the market user model.
        /// </summary>
        /// <value>The market model.</value>
        BuyerMarket BuyerMarket { get; set; }

        /// <summary>
        /// Haptic response, e.g. ticking or alerting
        /// </summary>
        /// <param name="feedBackType">Feed back type.</param>
        void HapticResponse(HapticFeedbackType feedBackType);

        /// <summary>
        /// Gets the screen context - typically the title of the screen/page.
        /// </summary>
        /// <value>The screen context.</value>
        string ScreenContext { get; }

        /// <summary>
        /// Gets the data service.
        /// </summary>
        /// <value>The data service.</value>
        IDataService DataService { get; }

        /// <summary>
        /// Gets the analytics service.
        /// </summary>
        /// <value>The analytics service.</value>
        IAnalyticsService AnalyticsService { get; }

        /// <summary>
        /// Gets the type of the model.
        /// </summary>
        /// <value>The type of the model.</value>
        Type ModelType { get; }
    }
}
