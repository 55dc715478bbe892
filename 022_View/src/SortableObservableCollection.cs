using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace View
{
    /// <summary>
    /// ObservableCollection that can sort in place with Move and can have its change notifications
    /// switched off.
    /// </summary>
    public sealed class SortableObservableCollection<T> : ObservableCollection<T>
    {
        public SortableObservableCollection()
        {

        }

        /// <summary>
        /// Sorts the items of the collection in place, based on a keySelector.
        /// </summary>
        /// <typeparam name="TKey">Key selector return type.</typeparam>
        /// <param name="keySelector">Key selector. (Func delegate or lambda).</param>
        /// <returns>True if the list order changed.</returns>
        public bool Sort<TKey>(Func<T, TKey> keySelector)
        {
            return ApplySort(Items.OrderBy(keySelector));
        }

        /// <summary>
        /// Sorts the items of the collection in place, based on a keySelector and an IComparer.
        /// </summary>
        /// <typeparam name="TKey">Key selector return type.</typeparam>
        /// <param name="keySelector">Key selector (Func delegate or lambda).</param>
        /// <param name="comparer">IComparer used for sorting.</param>
        /// <returns>True if the list order changed.</returns>
        public bool Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)
        {
            return ApplySort(Items.OrderBy(keySelector, comparer));
        }

        /// <summary>
        /// Reorders the items in the collection as described by the provided ordered enumerable.
        /// </summary>
        /// <param name="sortedItems">Items, ordered as desired.</param>
        /// <returns>True if the order of the items changed.</returns>
        private bool ApplySort(IEnumerable<T> sortedItems)
        {
            // Materialized first, because it is indexed and Items changes during the moves.
            var sortedItemsList = sortedItems.ToList();

            var hasChanged = false;
            // Items are handled in final order, so every position before newIndex already holds
            // its final item and each item moves at most once. Example: [C,A,B] sorted to [A,B,C].
            // A moves 1→0, giving [A,C,B]. B moves 2→1, giving [A,B,C]. C stays, and the method
            // returns true.
            for (var newIndex = 0; newIndex < sortedItemsList.Count; newIndex++)
            {
                var item = sortedItemsList[newIndex];
                var oldIndex = IndexOfFrom(item, newIndex);

                if (oldIndex == newIndex)
                    continue; // Item hasn't moved, no change necessary.

                hasChanged = true;

                Move(oldIndex, newIndex);
            }

            return hasChanged;
        }

        private int IndexOfFrom(T item, int start)
        {
            var comparer = EqualityComparer<T>.Default;
            for (var i = start; i < Items.Count; i++)
                if (comparer.Equals(Items[i], item))
                    return i;
            return -1;
        }

        private bool _handleCollectionChanged = true;

        /// <summary>
        /// Overrides the ObservableCollection's OnCollectionChanged method to first check if collection change events should fire.
        /// </summary>
        /// <param name="e">CollectionChanged EventArgs.</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // While events are disabled, Move and other changes still alter Items but raise
            // nothing, so bound views go stale until a Reset.
            if (_handleCollectionChanged)
                base.OnCollectionChanged(e);
        }

        /// <summary>
        /// Overrides the ObservableCollection's OnPropertyChanged method to first check if collection change events should fire.
        /// </summary>
        /// <param name="e">PropertyChanged EventArgs.</param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (_handleCollectionChanged)
                base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Prevents the collection from firing CollectionChanged events.
        /// </summary>
        public void DisableCollectionChangedEvents()
        {
            _handleCollectionChanged = false;
        }

        /// <summary>
        /// Allows the collection to fire CollectionChanged events.
        /// </summary>
        public void EnableCollectionChangedEvents()
        {
            _handleCollectionChanged = true;
        }

        /// <summary>
        /// Notifies the System.Windows.Data.CollectionViewSource object that the data is being refreshed and it should also refresh.
        /// </summary>
        public void FireCollectionChanged()
        {
            var reset = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            this.OnCollectionChanged(reset);
        }
    }
}
