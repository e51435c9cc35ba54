/*
 * Declares the handler signature for events that carry CameraResolutionChangedEventArgs.
 */
namespace PriroNia.Events
{
    public delegate void CameraResolutionChangedEventHandler(object sender, CameraResolutionChangedEventArgs e);
}
