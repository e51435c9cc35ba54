namespace PriroNia.Models
{
	/// <summary>
	/// The name (ToString) is used in the review prompt's analytics.
	/// </summary>
	public enum ReviewPromptType
	{
		PhotoUsage,
		MarketPlanUsage,
		SearchUsage
	}
}
