using EvsaVia.OblaDor.Realm;

namespace PriroNia.DataStorage.Interfaces
{
    /// <summary>
    /// Filter option sets for a market. Each getter takes the same market id, and Reset clears what
    /// has been received.
    /// </summary>
    public interface IFilteringService
    {
        /// <summary>
        /// Gets Styles.
        /// </summary>
        /// <returns>FilterDetails.</returns>
        /// <param name="marketId">Market identifier.</param>
        FilterInfo GetStyles(int marketId);

        /// <summary>
        /// Gets Product attributes.
        /// </summary>
        /// <returns>FilterDetails.</returns>
        /// <param name="marketId">Market identifier.</param>
        FilterInfo GetProductAttributes(int marketId);

        /// <summary>
        /// Gets pricepoint.
        /// </summary>
        /// <returns>FilterDetails.</returns>
        /// <param name="marketId">Market identifier.</param>
        FilterInfo GetPricePoint(int marketId);

        /// <summary>
        /// Gets showroom details.
        /// </summary>
        /// <returns>FilterDetails.</returns>
        /// <param name="marketId">Market identifier.</param>
        FilterInfo GetShowroomDetails(int marketId);

        /// <summary>
        /// Resets the service by clearing out all received documents from 
        /// the store.
        /// </summary>
        void Reset();
    }
}
