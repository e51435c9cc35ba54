/*
 * Declares the handler signature for events that carry BarcodeSymbologyChangedEventArgs.
 */
namespace PriroNia.Events
{
    public delegate void BarcodeSymbologyChangedEventHandler(object sender, BarcodeSymbologyChangedEventArgs e);
}
