/*
 * Event data holding captured image bytes, which may be null.
 */
using System;

namespace PriroNia.Events
{
    public class PhotoCapturedEventArgs : EventArgs
    {
        public byte[]? ImageData { get; set; }
    }
}
