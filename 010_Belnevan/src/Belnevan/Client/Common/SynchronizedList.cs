using System.Collections.Generic;

namespace Belnevan.Client.Common
{
    /// <summary>
    /// A simple wrapper of a list to provide thread locking.
    /// </summary>
    public class SynchronizedList<TValue>
    {
        #region Member Variables
        private readonly object syncRoot = new object();
        #endregion


        #region Constructors

        public SynchronizedList()
        {

            InternalList = new List<TValue>();
        }


        #endregion
        #region Properties

        /// <summary>
        /// Replacing this swaps the whole list without taking the lock.
        /// </summary>
        public List<TValue> InternalList { get; set; }

        #endregion
        #region Methods

        #region IDictionary<TKey,TValue> Members
        public void Add(TValue value)
        {

            // The lock statement ensures that only one thread will execute at a time.
            lock (this.syncRoot)
            {
                InternalList.Add(value);
            }
        }

        public bool Contains(TValue Value)
        {
            lock (this.syncRoot)
            {
                return InternalList.Contains(Value);
            }
        }

        public void Clear()
        {
            // The lock statement ensures that only one thread will execute at a time.
            lock (this.syncRoot)
            {
                InternalList.Clear();
            }
        }

        public void Remove(TValue Value)
        {
            // The lock statement ensures that only one thread will execute at a time.
            lock (this.syncRoot)
            {
                // Only the first matching element is removed, and a missing value is ignored.
                InternalList.Remove(Value);
            }
        }

        public int IndexOf(TValue item)
        {
            lock (this.syncRoot)
            {
                return InternalList.IndexOf(item);
            }
        }


        public TValue this[int index]
        {
            get
            {
                lock (this.syncRoot)
                {
                    return InternalList[index];
                }
            }
            set
            {
                lock (this.syncRoot)
                {
                    InternalList[index] = value;
                }
            }
        }
        public void CopyTo(TValue[] array, int arrayIndex)
        {
            // The lock statement ensures that only one thread will execute at a time.
            lock (this.syncRoot)
            {
                InternalList.CopyTo(array, arrayIndex);
            }
        }

        public int Count
        {
            get
            {
                return InternalList.Count;
            }
        }

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        public IEnumerator<TValue> GetEnumerator()
        {
            lock (this.syncRoot)
            {
                return new List<TValue>(InternalList).GetEnumerator();
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Takes from the front while Push adds to the back. After pushing a and then b, Pop
        /// returns a. On an empty list, the index read throws ArgumentOutOfRangeException and
        /// nothing is removed.
        /// </summary>
        public TValue Pop()
        {
            lock (syncRoot)
            {
                // Reading and removing under one lock keeps two poppers from taking the same item.
                TValue Return = InternalList[0];
                InternalList.RemoveAt(0);

                return Return;
            }
        }

        public void Push(TValue NewItem)
        {
            lock (syncRoot)
            {
                InternalList.Add(NewItem);
            }
        }

        public bool Empty
        {
            get
            {
                return InternalList.Count == 0;
            }
        }
        #endregion
    }
}
