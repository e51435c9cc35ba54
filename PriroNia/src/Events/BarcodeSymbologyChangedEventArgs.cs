/*
 * Event data holding an old and a new Leadtools barcode symbology, both freely settable.
 */
using System;
using Leadtools.Barcode;

namespace PriroNia.Events
{
    public class BarcodeSymbologyChangedEventArgs : EventArgs
    {
        public BarcodeSymbology OldValue { get; set; }

        public BarcodeSymbology NewValue { get; set; }
    }
}
