/*
 * Declares the handler signature for page visibility changes with PageVisibilityChangingEventArgs.
 */
namespace PriroNia.Events
{
	public delegate void PageVisibilityChangingEvent(object sender, PageVisibilityChangingEventArgs args);
}
