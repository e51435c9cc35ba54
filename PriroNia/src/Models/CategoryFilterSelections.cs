/*
 * Holds two lists of grouped selectable categories, one for markets and one for reference markets.
 * HasSelections reports whether any group in either list is at least partly selected. Selections
 * gathers those groups into one list.
 */
using System.Collections.Generic;
using System.Linq;
using DynamicData;
using PriroNia.Collections;

namespace PriroNia.Models
{
    public class CategoryFilterSelections
    {
        public List<ObservableGroupCollection<string, SelectableCategory>> Markets =
            new List<ObservableGroupCollection<string, SelectableCategory>>();

        public List<ObservableGroupCollection<string, SelectableCategory>> MarketsRef =
            new List<ObservableGroupCollection<string, SelectableCategory>>();

        public bool HasSelections
        {
            get
            {
                var marketsSelected = Markets.Any(x => x.SelectedState != SelectionState.NoneSelected);
                var marketsRefSelected = MarketsRef.Any(x => x.SelectedState != SelectionState.NoneSelected);

                return marketsSelected || marketsRefSelected;
            }
        }

        public List<ObservableGroupCollection<string, SelectableCategory>> Selections()
        {
            // Unlike HasSelections, this skips groups with no items, so HasSelections can be true
            // while Selections returns nothing.
            var marketSelections = Markets.Where(x => x.SelectedState != SelectionState.NoneSelected && x.Count != 0).ToList();

            var marketRefSelections =
                MarketsRef.Where(x => x.SelectedState != SelectionState.NoneSelected && x.Count != 0).ToList();

            var selections = new List<ObservableGroupCollection<string, SelectableCategory>>();

            // DynamicData's Add extension appends each group of the list, giving a flat result
            // with reference-market groups ahead of market groups.
            selections.Add(marketRefSelections);
            selections.Add(marketSelections);

            return selections;
        }
    }
}
