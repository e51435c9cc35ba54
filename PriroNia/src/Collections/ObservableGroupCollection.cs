/*
 * Turns one LINQ grouping into an observable list of its elements, which also carries the group's
 * key and a selection state.
 */
using System.Linq;
using System.Collections.ObjectModel;
using PriroNia.Models;

namespace PriroNia.Collections
{
    public class ObservableGroupCollection<S, T> : ObservableCollection<T>
    {
        private readonly S key;
        public SelectionState SelectedState;
        public ObservableGroupCollection(IGrouping<S, T> group) : base(group)
        {
            key = group.Key;
        }

        public S Key { get => key; }
    }
}
