using System;
using System.Collections.Generic;
using Prirebex.Model;

namespace Solrotec.ReservePro.Services
{
    /// <summary>
    /// Class definition for catalog item similarity comparer for use by classes like <see cref="HashSet{T}"/>
    /// </summary>
    public class CatalogRefSimilarityComparer : IEqualityComparer<CatalogItemReference>
    {
        /// <summary>
        /// Equality and hashing are delegated to the id comparer, so references whose RPIDs share
        /// an invariant id count as the same reference.
        /// </summary>
        private ReserverProIdComparer _internal = new ReserverProIdComparer();

        /// <summary>
        /// Determine equality between <see cref="CatalogItemReference"/> objects using <see cref="CatalogItemReference.RPID"/>
        /// </summary>
        /// <param name="x">hash set member</param>
        /// <param name="y">hash set member</param>
        /// <returns>true if members are similar; otherwise, false</returns>
        public virtual Boolean Equals(CatalogItemReference x, CatalogItemReference y)
        {
            // Neither argument is null-checked; a null reference throws when RPID is read.
            return this._internal.Equals(x.RPID, y.RPID);
        }

        /// <summary>
        /// Retrieves a unique hash code for the <see cref="CatalogItemReference"/> provided.
        /// </summary>
        /// <param name="x">the object whose hash code is needed</param>
        /// <returns>a 32-bit integer</returns>
        public virtual Int32 GetHashCode(CatalogItemReference x)
        {
            // Hashes through the same comparer as Equals to keep equal references in one bucket.
            return this._internal.GetHashCode(x.RPID);
        }
    }
}
