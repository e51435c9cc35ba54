namespace PriroNia.Models
{
	/// <summary>
	/// NotSet is zero, so an unsorted plan keeps its schedule order.
	/// </summary>
	public enum MarketPlanSortOrder
	{
		NotSet,
		Alphabetical,
		Building,
		DateAdded,
		CustomSort,
		CreatedAt,
		UpdatedAt
	}
}
