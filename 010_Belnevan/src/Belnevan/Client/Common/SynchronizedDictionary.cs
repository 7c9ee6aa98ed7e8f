using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Belnevan.Client.Common
{
    /// <summary>
    ///   A simple wrapper of a dictionary to provide thread locking.
    /// </summary>
    public class SynchronizedDictionary<TKey, TValue> : IXmlSerializable
    {
        #region Member Variables
        private readonly object syncRoot = new object();
        #endregion
        #region Constructors

        /// <summary>
        /// IsDirty starts false and is set by the mutating members, so callers can tell whether the
        /// contents changed since construction.
        /// </summary>
        public SynchronizedDictionary()
        {
            IsDirty = false;

            // If our key type is string used the case-insensitive comparison
            if (typeof(TKey) == typeof(string))
            {
                // TKey is string in this branch, so the as cast yields the same type and does not
                // return null. Keys that differ only in case, such as "Id" and "ID", map to one
                // entry. The comparison follows the current culture.
                InternalDictionary = new XMLSerializableDictionary<string, TValue>(System.StringComparer.CurrentCultureIgnoreCase) as XMLSerializableDictionary<TKey, TValue>;
            }
            else
            {
                InternalDictionary = new XMLSerializableDictionary<TKey, TValue>();
            }
        }

        #endregion
        #region Properties

        /// <summary>
        /// Replacing this swaps the whole store without taking the lock. The string comparer is
        /// only set up by the constructor.
        /// </summary>
        public XMLSerializableDictionary<TKey, TValue> InternalDictionary { get; set; }

        public bool IsDirty { get; set; }

        #endregion
        #region Methods

        #region IDictionary<TKey,TValue> Members
        public void Add(TKey key, TValue value)
        {
            // The lock statement ensures that only one thread will execute at a time.
            lock (this.syncRoot)
            {
                InternalDictionary.Add(key, value);
            }
            IsDirty = true;
        }
        /// <summary>
        /// Inserts or overwrites under one lock, so the check and the write cannot interleave with
        /// another locked call. Either way IsDirty becomes true.
        /// </summary>
        public void TryAddValue(TKey key, TValue value)
        {
            // The lock statement ensures that only one thread will execute at a time.
            lock (this.syncRoot)
            {
                if (!InternalDictionary.ContainsKey(key))
                {
                    InternalDictionary.Add(key, value);
                }
                else
                {
                    InternalDictionary[key] = value;
                }
            }
            IsDirty = true;
        }

        /// <summary>
        /// Existing keys keep their current values, and only keys missing here are copied. IsDirty
        /// becomes true even when nothing is added.
        /// </summary>
        public void AddDictionary(SynchronizedDictionary<TKey, TValue> NewItems)
        {
            if (NewItems == null)
            {
                throw new System.Exception("Attempt to add a NULL dictionary to a dictionary has undefined behavior");
            }
            // The lock statement ensures that only one thread will execute at a time.                
            lock (this.syncRoot)
            {
                // Enumerates NewItems without taking its lock. Only this instance's lock is held.
                foreach (KeyValuePair<TKey, TValue> Item in NewItems)
                {
                    if (!InternalDictionary.ContainsKey(Item.Key))
                    {
                        InternalDictionary.Add(Item.Key, Item.Value);
                    }
                }
            }
            IsDirty = true;
        }

        public bool ContainsKey(TKey key)
        {
            // The lock statement ensures that only one thread will execute at a time.
            lock (this.syncRoot)
            {
                return InternalDictionary.ContainsKey(key);
            }
        }

        public ICollection<TKey> Keys
        {
            get
            {
                // The lock statement ensures that only one thread will execute at a time.
                lock (this.syncRoot)
                {
                    // Returns a copy of the keys taken under the lock, so later changes do not
                    // affect it.
                    return new List<TKey>(InternalDictionary.Keys);
                }
            }
        }

        public bool Remove(TKey key)
        {
            // The lock statement ensures that only one thread will execute at a time.
            lock (this.syncRoot)
            {
                // Set before the result is known, so removing a missing key still marks the
                // dictionary dirty.
                IsDirty = true;
                return InternalDictionary.Remove(key);
            }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            // The lock statement ensures that only one thread will execute at a time.
            lock (this.syncRoot)
            {
                return InternalDictionary.TryGetValue(key, out value);
            }
        }

        public ICollection<TValue> Values
        {
            get
            {
                // The lock statement ensures that only one thread will execute at a time.
                lock (this.syncRoot)
                {
                    return new List<TValue>(InternalDictionary.Values);
                }
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                // The lock statement ensures that only one thread will execute at a time.
                lock (this.syncRoot)
                {
                    return InternalDictionary[key];
                }
            }
            set
            {
                // The lock statement ensures that only one thread will execute at a time.
                lock (this.syncRoot)
                {
                    InternalDictionary[key] = value;
                }
                IsDirty = true;
            }
        }
        #endregion
        #region ICollection<KeyValuePair<TKey,TValue>> Members

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            // The lock statement ensures that only one thread will execute at a time.
            lock (this.syncRoot)
            {
                ((ICollection<KeyValuePair<TKey, TValue>>)InternalDictionary).Add(item);
            }
            IsDirty = true;
        }

        public void Clear()
        {
            // The lock statement ensures that only one thread will execute at a time.
            lock (this.syncRoot)
            {
                InternalDictionary.Clear();
            }
            IsDirty = true;
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            // The lock statement ensures that only one thread will execute at a time.
            lock (this.syncRoot)
            {
                return ((ICollection<KeyValuePair<TKey, TValue>>)InternalDictionary).Contains(item);
            }
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            // The lock statement ensures that only one thread will execute at a time.
            lock (this.syncRoot)
            {
                ((ICollection<KeyValuePair<TKey, TValue>>)InternalDictionary).CopyTo(array, arrayIndex);
            }
            IsDirty = true;
        }

        public int Count
        {
            get
            {
                return InternalDictionary.Count;
            }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // The lock statement ensures that only one thread will execute at a time.
            lock (this.syncRoot)
            {
                // Set before the result is known, so a pair that is not found still marks the
                // dictionary dirty.
                IsDirty = true;
                return ((ICollection<KeyValuePair<TKey, TValue>>)InternalDictionary).Remove(item);
            }
        }

        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // The lock statement ensures that only one thread will execute at a time.
            lock (this.syncRoot)
            {
                return new List<KeyValuePair<TKey, TValue>>(InternalDictionary).GetEnumerator();
            }
        }

        #endregion

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Loading does not change IsDirty.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            InternalDictionary.ReadXml(reader);
        }

        public void WriteXml(XmlWriter writer)
        {
            InternalDictionary.WriteXml(writer);
        }

        #endregion
        #endregion
    }
}
