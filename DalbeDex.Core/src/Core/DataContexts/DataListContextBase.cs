/*
 * Wraps an ObservableCollection so a list of contexts can be bound while being a data context
 * itself. Change subscriptions go straight to the inner collection; a locale change goes to every
 * item before the derived default order is reapplied, and Dispose disposes every item before
 * emptying the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace DalbeDex.Core.DataContexts
{
    /// <summary>
    /// A bindable list of contexts. The items follow the list's locale changes and disposal.
    /// Callers change it on the UI thread.
    /// </summary>
    public class DataListContextBase<T> : DataContextBase, IEnumerable<T>, INotifyCollectionChanged
        where T : DataContextBase
    {
        private readonly ObservableCollection<T> _items = new ObservableCollection<T>();

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { _items.CollectionChanged += value; }
            remove { _items.CollectionChanged -= value; }
        }

        protected virtual void SortDefault()
        {
        }

        protected override void OnLocaleChanged(LocaleContext locale)
        {
            base.OnLocaleChanged(locale);
            foreach (var item in _items)
                item.ChangeLocale(locale);
            SortDefault();
        }

        public override void Dispose()
        {
            foreach (var item in _items)
                item.Dispose();
            Clear();
            base.Dispose();
        }

        public void Add(T item)
        {
            _items.Add(item);
            // Every addition reapplies SortDefault, which does nothing unless a derived list
            // overrides it; AddRange sorts once after all items are in.
            SortDefault();
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
                _items.Add(item);
            SortDefault();
        }

        protected void Remove(T item)
        {
            _items.Remove(item);
        }

        public void Clear()
        {
            _items.Clear();
        }

        /// <summary>
        /// Moves the items into the order of the key.
        /// </summary>
        public void Sort<TKey>(Func<T, TKey> key)
        {
            // The order is computed on a copy, then each item is moved to its slot: with C, A, B
            // sorted by name, A moves from 1 to 0 giving A, C, B, then B moves from 2 to 1 giving
            // A, B, C.
            var sorted = _items.OrderBy(key).ToList();
            for (var i = 0; i < sorted.Count; i++)
            {
                var index = _items.IndexOf(sorted[i]);
                if (index != i)
                    _items.Move(index, i);
            }
        }

        public int Count => _items.Count;

        public T this[int index] => _items[index];

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
