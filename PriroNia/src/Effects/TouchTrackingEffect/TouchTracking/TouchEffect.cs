/*
 * Routing effect whose platform side reports touches by calling OnTouchAction, which forwards them
 * to TouchAction subscribers.
 */
using Xamarin.Forms;

namespace PriroNia.Effects.TouchTrackingEffect.TouchTracking
{
    public class TouchEffect : RoutingEffect
    {
        public event TouchActionEventHandler TouchAction;

        public TouchEffect() : base("PriroNiaGroup.TouchEffect")
        {
        }

        public bool Capture { set; get; }

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            // The touched element, not the effect, is passed as the sender.
            TouchAction?.Invoke(element, args);
        }
    }
}
