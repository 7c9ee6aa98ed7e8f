using System;
using System.Collections.Generic;
using Prirebex.Model;

namespace Solrotec.ReservePro.Services
{
    /// <summary>
    /// Class definition for catalog item id similarity comparer for use by classes like <see cref="HashSet{T}"/>
    /// </summary>
    public partial class ReserverProIdComparer : IEqualityComparer<Int32>
    {
        /// <summary>
        /// Determine equality between catalog item ids using their invariant ids
        /// </summary>
        /// <param name="x">hash set member</param>
        /// <param name="y">hash set member</param>
        /// <returns>true if members are similar; otherwise, false</returns>
        public virtual Boolean Equals(Int32 x, Int32 y)
        {
            // Two ids are equal when both reduce to the same base and then to the same invariant
            // id, so variant ids of one catalog item compare equal.
            return this.GetInvariantId(this.ReduceToBase(x)) == this.GetInvariantId(this.ReduceToBase(y));
        }

        /// <summary>
        /// Retrieves a hash code for the catalog item id provided.
        /// </summary>
        /// <param name="x">the id whose hash code is needed</param>
        /// <returns>a 32-bit integer</returns>
        public virtual Int32 GetHashCode(Int32 x)
        {
            // The result of this call is discarded; the hash below is built from the invariant id
            // of the reduced x, in the same order as Equals.
            this.ReduceToBase(x);
            x = this.GetInvariantId(this.ReduceToBase(x));
            return x.GetHashCode();
        }
    }
}
