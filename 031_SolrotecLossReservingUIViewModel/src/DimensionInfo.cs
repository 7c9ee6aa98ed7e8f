using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Container for DimensionDataProvider's dimensions
    /// </summary>
    public class DimensionInfo
    {
        /// <summary>
        /// Dimension name maps to its value. The key set is fixed by Define, and the indexer can
        /// only change values of existing keys.
        /// </summary>
        Dictionary<string, string> _data = new Dictionary<string, string>();

        /// <summary>
        /// Number of dimensions
        /// </summary>
        public int Count { get { return _data.Count; } }

        public string this[string key]
        {
            // A missing dimension yields null instead of throwing.
            get
            {
                string value;
                return _data.TryGetValue(key, out value)
                    ? value
                    : null;
            }

            set
            {
                // Assigning to an unknown dimension is silently ignored. New dimensions must go
                // through Define.
                if (_data.ContainsKey(key))
                {
                    _data[key] = value;
                }
            }
        }

        /// <summary>
        /// Adds a dimension of the specified name with the given value
        /// </summary>
        /// <param name="dimension">Dimension to add</param>
        /// <param name="name">Value of the dimension</param>
        public void Define(string dimension, string name)
        {
            // Redefining a dimension throws, so each name is defined at most once until Clear.
            if (_data.ContainsKey(dimension))
            {
                throw new InvalidOperationException();
            }
            _data[dimension] = name;
        }

        /// <summary>
        /// Determines whether or not there is a dimension of the specified name
        /// </summary>
        public bool ContainsKey(string key)
        {
            return _data.ContainsKey(key);
        }

        /// <summary>
        /// Makes a copy of DimensionInfo
        /// </summary>
        public DimensionInfo Copy()
        {
            // The copy gets its own dictionary, so later Define or indexer calls on either object
            // do not affect the other.
            return new DimensionInfo
            {
                _data = new Dictionary<string, string>(_data)
            };
        }

        /// <summary>
        /// Clears all the dimension names from the object
        /// </summary>
        public void Clear()
        {
            _data.Clear();
        }
    }
}
