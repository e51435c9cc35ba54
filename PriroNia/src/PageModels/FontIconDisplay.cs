/*
 * Holds one glyph's display text, hex code and name for the font icon pages.
 */
namespace PriroNia.PageModels
{
    public class FontIconDisplay
    {
        public string FontIconValue { get; set; }
        public string FontIconValueString { get; set; }
        public string FontIconNameString { get; set; }
    }
}
