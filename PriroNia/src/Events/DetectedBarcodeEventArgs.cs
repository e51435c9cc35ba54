/*
 * Event data pairing a barcode symbology with its text, which may be null.
 */
using System;
using Leadtools.Barcode;

namespace PriroNia.Events
{
    public class DetectedBarcodeEventArgs : EventArgs
    {
        public BarcodeSymbology Symbology { get; set; }

        public string? Text { get; set; }
    }
}
