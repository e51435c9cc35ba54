/*
 * Declares the handler signature for events that carry FilterPillEventArgs.
 */
namespace PriroNia.Events
{
	public delegate void FilterPillEventHandler(object sender, FilterPillEventArgs e);
}
