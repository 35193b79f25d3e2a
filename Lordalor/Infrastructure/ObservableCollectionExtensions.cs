/*
 * Adds a Replace extension that empties an ObservableCollection and refills it, item by item, from
 * any sequence.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Lordalor.Infrastructure
{
    public static class ObservableCollectionExtensions
    {
        public static void Replace<T>(this ObservableCollection<T> observableCollection, IEnumerable<T> items)
        {
            // Clear raises one Reset notification, then each Add raises its own change event.
            observableCollection.Clear();
            foreach (var item in items)
            {
                observableCollection.Add(item);
            }
        }
    }
}
