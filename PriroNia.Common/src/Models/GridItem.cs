/*
 * Holds a column and row position; both default to zero.
 */
namespace PriroNia.Common.Models
{
    public class GridItem
    {
        public int Column { get; set; }
        public int Row { get; set; }
    }
}
