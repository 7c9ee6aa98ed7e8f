/*
 * Identifies an external data item by a query reference, optional key/value split pairs and a
 * limit name, serialized as XML elements in that order. SplitKey can be set only once and its
 * getter hands out copies, which keeps the value-based Equals and GetHashCode stable. LimitName
 * plays no part in either.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Belnevan.Client.Common
{
    public class ExternalDataReference
    {
        /// <summary>
        /// Shared empty array that stands for "no splits"; HasSplits tests for it by reference.
        /// </summary>
        private static readonly KeyValuePair<string, string>[] emptyKey = new KeyValuePair<string, string>[0];

        private KeyValuePair<string, string>[] splitKey;

        [XmlElement(ElementName = "QueryRef", Order = 1)]
        public string QueryRef { get; set; }

        [XmlElement(ElementName = "SplitKey", Order = 2)]
        public KeyValuePair<string, string>[] SplitKey
        {
            // Returns a clone, so callers cannot change the stored pairs; before any set, it
            // returns the shared empty array.
            get => (KeyValuePair<string, string>[])this.splitKey?.Clone() ?? emptyKey;
            set
            {
                // Any second set throws, including one made after GetHashCode has filled the field
                // with the empty array.
                if (this.splitKey != null)
                {
                    // Definitely not a great method of enforcing one-time setting but it is better than just having a subset of properties immutable
                    throw new System.InvalidOperationException();
                }

                // An empty input is swapped for the shared array, so HasSplits reports no splits
                // for it.
                this.splitKey = (value.Length == 0) ? emptyKey : value;
            }
        }

        [XmlElement(ElementName = "LimitName", Order = 3)]
        public string LimitName { get; set; }

        private bool HasSplits => this.splitKey != null && this.splitKey != emptyKey;

        public override bool Equals(object obj)
        {
            ExternalDataReference other = obj as ExternalDataReference;
            if (other == null)
            {
                return false;
            }

            if (!string.Equals(this.QueryRef, other.QueryRef))
            {
                return false;
            }

            if (!this.HasSplits)
            {
                return !other.HasSplits;
            }

            if (!other.HasSplits)
            {
                return false;
            }

            if (this.splitKey.Length != other.splitKey.Length)
            {
                return false;
            }

            // Both sides are sorted by key and compared pair by pair, so the order of pairs is
            // ignored: [(b,2),(a,1)] equals [(a,1),(b,2)].
            var thisSplits = this.splitKey.OrderBy(kvp => kvp.Key);
            var otherSplits = other.SplitKey.OrderBy(kvp => kvp.Key).ToArray();
            return !thisSplits.Where((t, i) => !string.Equals(t.Key, otherSplits[i].Key) || !string.Equals(t.Value, otherSplits[i].Value)).Any();
        }

        /// <summary>
        /// XORs the QueryRef hash with every key and value hash; XOR ignores order, which matches
        /// Equals.
        /// </summary>
        public override int GetHashCode()
        {
            // Yucky, but it's good enough.

            // Tolerate getting called before getters/setters are called
            this.splitKey = this.splitKey ?? emptyKey;

            int hashCode = this.QueryRef == null ? 0 : this.QueryRef.GetHashCode();
            foreach (KeyValuePair<string, string> kvp in this.splitKey)
            {
                hashCode ^= kvp.Key.GetHashCode();
                hashCode ^= kvp.Value.GetHashCode();
            }

            return hashCode;
        }
    }
}
