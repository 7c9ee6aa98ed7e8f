using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Belnevan.Client.Common
{
    /// <summary>
    /// This class exists to avoid timebombs in old code that may not be disposing of items upon deletion as it needed to based on object/keys being reference type
    /// </summary>
    public class DisposableNamedObjectDictionary<T> : IDictionary<string, T>, IDisposable
    {
        /// <summary>
        /// This dictionary owns its values. Removing, replacing, clearing or disposing disposes
        /// those that are IDisposable.
        /// </summary>
        private Dictionary<string, T> _internalDictionary = new Dictionary<string, T>();

        public void Add(string key, T value)
        {
            _internalDictionary.Add(key, value);
        }

        public bool ContainsKey(string key)
        {
            return _internalDictionary.ContainsKey(key);
        }

        public ICollection<string> Keys
        {
            get { return _internalDictionary.Keys; }
        }

        public bool Remove(string key)
        {
            T value;
            // A missing key disposes nothing and returns false.
            if (_internalDictionary.TryGetValue(key, out value) && value is IDisposable)
            {
                ((IDisposable)value).Dispose();
            }

            return _internalDictionary.Remove(key);
        }

        public bool TryGetValue(string key, out T value)
        {
            return _internalDictionary.TryGetValue(key, out value);
        }

        public ICollection<T> Values
        {
            get { return _internalDictionary.Values; }
        }

        public T this[string key]
        {
            get
            {
                return _internalDictionary[key];
            }
            set
            {
                T previousValue;
                // The old value is disposed before the new one is stored. Assigning the instance
                // already stored disposes it while it stays in the dictionary.
                if (_internalDictionary.TryGetValue(key, out previousValue) && previousValue is IDisposable)
                {
                    ((IDisposable)previousValue).Dispose();
                }

                _internalDictionary[key] = value;
            }
        }

        public void Add(KeyValuePair<string, T> item)
        {
            _internalDictionary.Add(item.Key, item.Value);
        }

        public void Clear()
        {
            // Every value is disposed before the entries are dropped.
            Dispose();
            _internalDictionary.Clear();
        }

        public bool Contains(KeyValuePair<string, T> item)
        {
            return _internalDictionary.ContainsKey(item.Key) && EqualityComparer<T>.Default.Equals(_internalDictionary[item.Key], item.Value);
        }

        public void CopyTo(KeyValuePair<string, T>[] array, int arrayIndex)
        {
            ((IDictionary<string, T>)_internalDictionary).CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<string, T> item)
        {
            // Removes only when key and value both match, and disposes only after a real removal.
            var wasRemoved = ((ICollection<KeyValuePair<string, T>>)_internalDictionary).Remove(item);
            if (wasRemoved && item.Value is IDisposable)
            {
                ((IDisposable)item.Value).Dispose();
            }

            return wasRemoved;
        }

        public IEnumerator<KeyValuePair<string, T>> GetEnumerator()
        {
            return _internalDictionary.GetEnumerator();
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public int Count
        {
            get { return _internalDictionary.Count; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _internalDictionary.GetEnumerator();
        }

        /// <summary>
        /// Values are disposed but left in the dictionary. ToList takes a snapshot first, and
        /// calling this twice disposes them again.
        /// </summary>
        public void Dispose()
        {
            foreach (var disposable in _internalDictionary.Values.OfType<IDisposable>().ToList())
            {
                // We are not saving changes because we are just getting rid of this here and the rest of the application should handle disposing of things we are throwing out
                // Save changes just didn't make sense because the application doesn't know which FDCs was supposed to be saved and which we are throwing away/
                disposable.Dispose();
            }
        }
    }
}
