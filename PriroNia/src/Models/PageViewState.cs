namespace PriroNia.Models
{
	/// <summary>
	/// NotYetAppeared is zero, so a page or view model that has not appeared yet starts there.
	/// </summary>
	public enum PageViewState
	{
		NotYetAppeared,
		WillAppear,
		HasAppeared,
		HasDisappeared
	}
}
