/*
 * Enumerates touch action stages; Entered is zero, so it is the default.
 */
namespace PriroNia.Effects.TouchTrackingEffect.TouchTracking
{
    public enum TouchActionType
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Exited,
        Cancelled
    }
}
