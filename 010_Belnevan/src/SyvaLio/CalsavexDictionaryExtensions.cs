/*
 * Dictionary helpers that overwrite-or-insert, read with a fallback value, and move a value from
 * one key to another. Each helper first checks ContainsKey and then does a second lookup or
 * change.
 */
using System.Collections.Generic;

namespace SyvaLio
{
    public static class CalsavexDictionaryExtensions
    {
        public static void AddOrUpdate<KeyType, ValueType>(this Dictionary<KeyType, ValueType> DictionaryCollection, KeyType Key, ValueType Value)
        {
            if (DictionaryCollection.ContainsKey(Key))
            {
                DictionaryCollection[Key] = Value;
            }
            else
            {
                DictionaryCollection.Add(Key, Value);
            }
        }

        /// <summary>
        /// Returns DefaultValue when Key is absent, so a missing key never throws.
        /// </summary>
        public static ValueType TryGetValueDefault<KeyType, ValueType>(
            this Dictionary<KeyType, ValueType> DictionaryCollection, KeyType Key, ValueType DefaultValue)
        {
            return
                (DictionaryCollection.ContainsKey(Key)) ?
                DictionaryCollection[Key] :
                DefaultValue;
        }

        /// <summary>
        /// Does nothing when oldKey is absent. If newKey is already present, Add throws
        /// ArgumentException after oldKey has already been removed.
        /// </summary>
        public static void RenameKey<KeyType, ValueType>(
            this Dictionary<KeyType, ValueType> DictionaryCollection,
            KeyType oldKey, KeyType newKey)
        {
            if (DictionaryCollection.ContainsKey(oldKey))
            {
                ValueType val = DictionaryCollection[oldKey];
                DictionaryCollection.Remove(oldKey);
                DictionaryCollection.Add(newKey, val);
            }
        }
    }
}
