/*
 * Holds one date choice as display text, an optional DateTime and a checked flag.
 */
namespace PriroNia.Models
{
    using System;

    public class DatesModel
    {
        public string DateString { get; set; }

        public DateTime? DateTime { get; set; }

        public bool IsChecked { get; set; }
    }
}
