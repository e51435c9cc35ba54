/*
 * Holds a brand category's name; the constructor sets nothing.
 */
namespace PriroNia.Models
{
    public class BrandCategory
    {
        public string Name { get; set; }

        public BrandCategory()
        {
        }
    }
}
