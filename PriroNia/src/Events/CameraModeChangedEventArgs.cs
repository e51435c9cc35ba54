/*
 * Event data holding old and new CameraMode values, both settable.
 */
using System;

namespace PriroNia.Events
{
    public class CameraModeChangedEventArgs : EventArgs
    {
        public CameraMode OldValue { get; set; }

        public CameraMode NewValue { get; set; }
    }
}
