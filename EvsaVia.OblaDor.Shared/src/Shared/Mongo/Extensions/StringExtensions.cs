/*
 * Keeps only the ASCII digits of a string, so "a1-b2" becomes "12"; a null input throws.
 */
namespace EvsaVia.OblaDor.Shared.Mongo.Extensions
{
    public static class StringExtensions
    {
        public static string StripNonNumericCharacters(this string input)
        {
            var re = new System.Text.RegularExpressions.Regex("[^0-9]");
            return re.Replace(input, "");
        }
    }
}
