/*
 * Event data holding the old and new camera resolution. Unlike most sibling args classes, both
 * values are fixed by the constructor and read-only afterwards.
 */
using System;
using Xamarin.Forms;

namespace PriroNia.Events
{
    public class CameraResolutionChangedEventArgs : EventArgs
    {
        public Models.CameraResolution OldValue { get; private set; }

        public Models.CameraResolution NewValue { get; private set; }

        public CameraResolutionChangedEventArgs(Models.CameraResolution oldValue, Models.CameraResolution newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
