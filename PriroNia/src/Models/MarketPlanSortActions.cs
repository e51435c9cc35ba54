/*
 * The ways to sort a market plan; these include EditCustomSort, with no NotSet.
 */
namespace PriroNia.Models
{
	public enum MarketPlanSortActions
	{
		Alphabetical,
		Building,
		DateAdded,
		CustomSort,
		EditCustomSort,
		CreatedAt,
		UpdatedAt
	}
}
