/*
 * Declares the handler signature for events that carry ScaleFactorChangedEventArgs.
 */
namespace PriroNia.Events
{
    public delegate void ScaleFactorChangedEventHandler(object sender, ScaleFactorChangedEventArgs e);
}
