using PriroNia.DataStorage.Models;

namespace PriroNia.Interfaces
{
	/// <summary>
	/// A marker interface to indicate that an interface can be navigated to using a <see cref="BuyerMarket"/>
	/// and supports navigation within the same market. (i.e. <see cref="PageModels.BrandDirectoryPageModel"/>)
	/// </summary>
	public interface IMarketNavigationArgs
	{
        /// <summary>
        /// Settable so the market can be supplied or replaced when navigating within the same
        /// market.
        /// </summary>
        BuyerMarket BuyerMarket { get; set; }
	}
}
