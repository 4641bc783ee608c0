/*
 * Adds a way to raise a Reset collection change on demand without modifying items, so bound views
 * refresh every entry.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace DhtWmc.Code
{
    public class ExtendedObservableCollection<T>: ObservableCollection<T>
    {
        public void FireCollectionChangedEvent()
        {
            NotifyCollectionChangedEventArgs args =
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            base.OnCollectionChanged(args);
        }
    }
}
