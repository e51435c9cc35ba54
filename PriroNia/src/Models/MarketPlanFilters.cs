namespace PriroNia.Models
{
	/// <summary>
	/// ViewAll is zero, so an unset filter shows the whole plan.
	/// </summary>
	public enum MarketPlanFilters
	{
		ViewAll,
		ViewVisited,
		ViewNotVisited
	}
}
