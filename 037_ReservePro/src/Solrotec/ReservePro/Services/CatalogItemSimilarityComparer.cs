using System;
using System.Collections.Generic;
using Prirebex.Model;
using Belnevan.Client.Common;

namespace Solrotec.ReservePro.Services
{
    /// <summary>
    /// Class definition for catalog item similarity comparer for use by classes like <see cref="HashSet{T}"/>
    /// </summary>
    public class CatalogItemSimilarityComparer : IEqualityComparer<Belnevan.Client.Common.CatalogItem>
    {
        /// <summary>
        /// Equality and hashing are delegated to the id comparer, so items whose ids differ but
        /// share an invariant id count as the same item.
        /// </summary>
        private ReserverProIdComparer _internal = new ReserverProIdComparer();

        /// <summary>
        /// Determine equality between <see cref="CatalogItem"/> objects using <see cref="CatalogItem.Id"/>
        /// </summary>
        /// <param name="x">hash set member</param>
        /// <param name="y">hash set member</param>
        /// <returns>true if members are similar; otherwise, false</returns>
        public virtual Boolean Equals(CatalogItem x, CatalogItem y)
        {
            // Neither argument is null-checked; a null item throws when Id is read.
            return this._internal.Equals(x.Id, y.Id);
        }

        /// <summary>
        /// Retrieves a unique hash code for the <see cref="CatalogItem"/> provided.
        /// </summary>
        /// <param name="x">the object whose hash code is needed</param>
        /// <returns>a 32-bit integer</returns>
        public virtual Int32 GetHashCode(CatalogItem x)
        {
            // Must use the same comparer as Equals so that equal items land in the same hash
            // bucket.
            return this._internal.GetHashCode(x.Id);
        }
    }
}
