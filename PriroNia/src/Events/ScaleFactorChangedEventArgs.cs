/*
 * Event data holding old and new scale factors as doubles.
 */
using System;

namespace PriroNia.Events
{
    public class ScaleFactorChangedEventArgs : EventArgs
    {
        public double OldValue { get; set; }

        public double NewValue { get; set; }
    }
}
