/*
 * Payload for one touch event: a touch id, the action type, the point where it happened and
 * whether contact continues. All four values come from the constructor and can't be set from
 * outside.
 */
using System;
using Xamarin.Forms;

namespace PriroNia.Effects.TouchTrackingEffect.TouchTracking
{
    public class TouchActionEventArgs : EventArgs
    {
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        public long Id { private set; get; }

        public TouchActionType Type { private set; get; }

        public Point Location { private set; get; }

        public bool IsInContact { private set; get; }
    }
}
