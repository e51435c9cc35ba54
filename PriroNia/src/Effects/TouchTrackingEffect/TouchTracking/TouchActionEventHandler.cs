/*
 * Declares the handler signature for touch events that carry TouchActionEventArgs.
 */
namespace PriroNia.Effects.TouchTrackingEffect.TouchTracking
{
    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);
}
