/*
 * Presents a provider's items as a read-only list that loads them one page at a time on first
 * access. The total count is fetched once and cached, and each page is fetched once and kept until
 * Refresh clears both caches and raises a Reset change. Enumeration and both CopyTo methods go
 * through the indexer, so walking the whole list loads every page. IndexOf and Contains look only
 * at pages already loaded, and every mutating member throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Utilities.DataVirtualization
{
    /// <summary>
    /// Источник элементов для VirtualizingCollection: их число и диапазон по номерам.
    /// </summary>
    public interface IItemsProvider<T>
    {
        int FetchCount();

        IList<T> FetchRange(int startIndex, int count);
    }

    /// <summary>
    /// Список, который загружает элементы страницами по мере обращения к ним.
    /// </summary>
    public class VirtualizingCollection<T> : IList<T>, IList, INotifyCollectionChanged
    {
        private readonly IItemsProvider<T> itemsProvider;
        private readonly int pageSize;
        /// <summary>
        /// Maps a page number to the items fetched for it; pages are never evicted one by one, only
        /// cleared all together by Refresh.
        /// </summary>
        private readonly Dictionary<int, IList<T>> pages = new Dictionary<int, IList<T>>();
        /// <summary>
        /// -1 means the count has not been fetched yet; the Count property fills it on first use.
        /// </summary>
        private int count = -1;

        public VirtualizingCollection(IItemsProvider<T> itemsProvider, int pageSize = 100)
        {
            this.itemsProvider = itemsProvider;
            this.pageSize = pageSize;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count
        {
            get
            {
                if (count < 0)
                    count = itemsProvider.FetchCount();
                return count;
            }
        }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                    throw new ArgumentOutOfRangeException("index");
                // With pageSize 100, index 250 falls on page 2, which is fetched as items 200 to
                // 299, and sits at offset 50 within it.
                int pageIndex = index / pageSize;
                IList<T> page;
                if (!pages.TryGetValue(pageIndex, out page))
                {
                    // Every page, including the last one, is requested as a full pageSize range;
                    // the provider may return fewer items than that.
                    page = itemsProvider.FetchRange(pageIndex * pageSize, pageSize);
                    pages[pageIndex] = page;
                }
                int offset = index % pageSize;
                // If the fetched page is shorter than the offset, default(T) is returned instead
                // of throwing.
                return offset < page.Count ? page[offset] : default(T);
            }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Забывает загруженные элементы и их число; следующее обращение читает их заново.
        /// </summary>
        public void Refresh()
        {
            pages.Clear();
            // Setting it back to -1 forces the next read of Count to query the provider again.
            count = -1;
            // Copied to a local first, so a subscriber removed between the null check and the call
            // cannot cause a null invocation.
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
            if (handler != null)
                handler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public int IndexOf(T item)
        {
            // Only loaded pages are searched and no fetch is triggered, so an item on a page not
            // read yet gives -1.
            foreach (KeyValuePair<int, IList<T>> page in pages)
            {
                int offset = page.Value.IndexOf(item);
                if (offset >= 0)
                    return page.Key * pageSize + offset;
            }
            return -1;
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Count is re-read on every step but served from the cache after the first call; the
            // indexer loads each page as the loop reaches it.
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            for (int i = 0; i < Count; i++)
                array[arrayIndex + i] = this[i];
        }

        public bool IsReadOnly { get { return true; } }

        bool IList.IsFixedSize { get { return true; } }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { throw new NotSupportedException(); }
        }

        int IList.IndexOf(object value)
        {
            // A value that is not a T, including null, gives -1 without searching any page.
            return value is T ? IndexOf((T)value) : -1;
        }

        bool IList.Contains(object value)
        {
            return value is T && Contains((T)value);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            for (int i = 0; i < Count; i++)
                array.SetValue(this[i], index + i);
        }

        /// <summary>
        /// The collection itself serves as the lock object for callers that synchronize on
        /// SyncRoot.
        /// </summary>
        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }

        public void Add(T item) { throw new NotSupportedException(); }
        public void Insert(int index, T item) { throw new NotSupportedException(); }
        public bool Remove(T item) { throw new NotSupportedException(); }
        public void RemoveAt(int index) { throw new NotSupportedException(); }
        public void Clear() { throw new NotSupportedException(); }
        int IList.Add(object value) { throw new NotSupportedException(); }
        void IList.Insert(int index, object value) { throw new NotSupportedException(); }
        void IList.Remove(object value) { throw new NotSupportedException(); }
    }
}
