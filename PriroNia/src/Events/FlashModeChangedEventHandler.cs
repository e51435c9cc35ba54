/*
 * Declares the handler signature for events that carry FlashModeChangedEventArgs.
 */
namespace PriroNia.Events
{
    public delegate void FlashModeChangedEventHandler(object sender, FlashModeChangedEventArgs e);
}
