/*
 * Keeps two lists of selectable filter items, the originals and a reference set. HasSelections is
 * true when any item in either list is selected, and false when both lists are empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace PriroNia.Models
{
    public class FilterSelections
    {
        public List<SelectableFilterItem> Original = new List<SelectableFilterItem>();
        public List<SelectableFilterItem> Reference = new List<SelectableFilterItem>();

        public bool HasSelections
        {
            get
            {
                var originalSelected = this.Original.Any(x => x.IsSelected);
                var originalReferenceSelected = this.Reference.Any(x => x.IsSelected);

                return originalSelected || originalReferenceSelected;
            }
        }
    }
}
