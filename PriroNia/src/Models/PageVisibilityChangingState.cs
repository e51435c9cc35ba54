/*
 * Whether a page is appearing or disappearing; Appearing is the default.
 */
namespace PriroNia.Models
{
	public enum PageVisibilityChangingState
	{
		Appearing,
		Disappearing
	}
}
