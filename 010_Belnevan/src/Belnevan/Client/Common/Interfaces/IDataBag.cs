/*
 * Keyed property bag contracts: DataBag stores arbitrary objects under case-insensitive string
 * keys and reads them back cast to the requested type, and can be enumerated as raw key-object
 * pairs. IDataSourceCallback asks a source to update itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Prirebex.Model.Interface;

namespace Belnevan.Client.Common.Interfaces
{
	public interface IDataSourceCallback
	{
		void UpdateSource();
	}

	public interface IDataBag
	{
		String StatusFlag
		{
			get;
		}

		String StatusMessage
		{
			get;
		}

		Dictionary<String, Dictionary<String, String>> Data { get; }

	    string Source { get; }

        bool IsEmpty { get; }

		void AddObject<T>(String key, T val);
		T GetObject<T>(String key);

	    bool TryGetObject<T>(string key, out T data);
	}

    public class DataBag : IDataBag, IEnumerable<KeyValuePair<string, object>>
    {
        /// <summary>
        /// OrdinalIgnoreCase makes "Rate" and "RATE" the same key.
        /// </summary>
        private Dictionary<string, object> data = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public string StatusFlag { get; set; }

        public string StatusMessage { get; set; }

        public Dictionary<string, Dictionary<string, string>> Data
        {
            get
            {
                // The nested string dictionary view is unsupported here; use the typed accessors
                // or enumeration instead.
                throw new NotSupportedException();
            }
        }

        public string Source
        {
            get
            {
                return string.Empty;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return data.Count == 0;
            }
        }

        public void AddObject<T>(string key, T val)
        {
            // Indexer assignment replaces any value stored under an equal key instead of throwing.
            data[key] = val;
        }

        public T GetObject<T>(string key)
        {
            // Throws KeyNotFoundException for a missing key and InvalidCastException when the
            // stored object is not a T.
            return (T)data[key];
        }

        public bool TryGetObject<T>(string key, out T result)
        {
            object o;
            if (data.TryGetValue(key, out o))
            {
                // A present key whose value is of another type still throws here rather than
                // returning false.
                result = (T)o;
                return true;
            }

            result = default(T);
            return false;
        }

        IEnumerator<KeyValuePair<string, object>> IEnumerable<KeyValuePair<string, object>>.GetEnumerator()
        {
            return data.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return data.GetEnumerator();
        }
    }
}
