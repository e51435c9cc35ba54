/*
 * Declares the handler signature for events that carry CameraModeChangedEventArgs.
 */
namespace PriroNia.Events
{
    public delegate void CameraModeChangedEventHandler(object sender, CameraModeChangedEventArgs e);
}
