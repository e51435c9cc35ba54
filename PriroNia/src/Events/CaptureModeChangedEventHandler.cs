/*
 * Declares the handler signature for events that carry CaptureModeChangedEventArgs.
 */
namespace PriroNia.Events
{
    public delegate void CaptureModeChangedEventHandler(object sender, CaptureModeChangedEventArgs e);
}
