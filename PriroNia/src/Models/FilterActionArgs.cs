/*
 * Plain data naming a filter, with an untyped extra argument and a deselect flag.
 */
namespace PriroNia.Models
{
    public class FilterActionArgs
    {
        public string FilterName { get; set; }
        public object ExtraArgs { get; set; }
        public bool Deselect { get; set; }
    }
}
