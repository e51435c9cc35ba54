/*
 * Pairs a list of strings with a list of integers, both created empty; the lists themselves can't
 * be replaced, only filled.
 */
using System.Collections.Generic;

namespace PriroNia.Common.Helpers
{
    public class AlphaNumericComponents
    {
        public AlphaNumericComponents()
        {
            TextComponents = new List<string>();
            NumericComponents = new List<int>();
        }

        public IList<string> TextComponents { get; }

        public IList<int> NumericComponents { get; }
    }
}
