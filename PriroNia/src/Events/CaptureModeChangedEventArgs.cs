/*
 * Event data holding old and new CaptureMode values, both settable.
 */
using System;

namespace PriroNia.Events
{
    public class CaptureModeChangedEventArgs : EventArgs
    {
        public CaptureMode OldValue { get; set; }

        public CaptureMode NewValue { get; set; }
    }
}
