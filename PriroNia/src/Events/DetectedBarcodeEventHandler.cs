/*
 * Declares the handler signature for events that carry DetectedBarcodeEventArgs.
 */
namespace PriroNia.Events
{
    public delegate void DetectedBarcodeEventHandler(object sender, DetectedBarcodeEventArgs e);
}
