/*
 * Event data holding old and new Leadtools FlashMode values, both settable.
 */
using System;
using Leadtools.Camera.Xamarin;

namespace PriroNia.Events
{
    public class FlashModeChangedEventArgs : EventArgs
    {
        public FlashMode OldValue { get; set; }

        public FlashMode NewValue { get; set; }
    }
}
