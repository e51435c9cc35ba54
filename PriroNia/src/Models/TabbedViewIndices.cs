namespace PriroNia.Models
{
	/// <summary>
	/// The values are the tab positions in MarketHomeTabbedPage, cast to and from the tab host's int index.
	/// </summary>
	public enum TabbedViewIndices
	{
		MarketHomeViewIndex = 0,
		BrandDirectoryViewIndex = 1,
		MarketPlanViewIndex = 2,
		MapsViewIndex = 3
	}
}
