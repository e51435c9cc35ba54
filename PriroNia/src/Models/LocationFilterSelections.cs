/*
 * Mirrors the category selections for locations, with two lists of grouped selectable location
 * items: one for markets and one for reference markets. HasSelections checks both lists for any
 * group that is at least partly selected.
 */
using System.Collections.Generic;
using System.Linq;
using DynamicData;
using PriroNia.Collections;

namespace PriroNia.Models
{
    public class LocationFilterSelections
    {
        public List<ObservableGroupCollection<string, SelectableLocationItem>> Markets =
            new List<ObservableGroupCollection<string, SelectableLocationItem>>();

        public List<ObservableGroupCollection<string, SelectableLocationItem>> MarketsRef =
            new List<ObservableGroupCollection<string, SelectableLocationItem>>();

        public bool HasSelections
        {
            get
            {
                var mktSelected = Markets.Any(x => x.SelectedState != SelectionState.NoneSelected);
                var mktReferenceSelected = MarketsRef.Any(x => x.SelectedState != SelectionState.NoneSelected);

                return mktSelected || mktReferenceSelected;
            }
        }

        public List<ObservableGroupCollection<string, SelectableLocationItem>> Selections()
        {
            // Groups with no items are dropped even when marked selected, so this can return an
            // empty list while HasSelections is true.
            var marketSelections = Markets.Where(x => x.SelectedState != SelectionState.NoneSelected && x.Count != 0).ToList();
            var mktRefSelections = MarketsRef.Where(x => x.SelectedState != SelectionState.NoneSelected && x.Count != 0).ToList();

            var selections = new List<ObservableGroupCollection<string, SelectableLocationItem>>();
            // The DynamicData Add extension flattens both lists into one, with reference-market
            // groups first.
            selections.Add(mktRefSelections);
            selections.Add(marketSelections);

            return selections;
        }
    }
}
