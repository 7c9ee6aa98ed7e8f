/*
 * Identifies a segment by Guid together with an operation, compared by value on both. A shared
 * Default with an empty Guid exists, and Clone hands out copies so that changes made while
 * building a reference never reach that shared instance.
 */
using System;

namespace Prirebex.Model
{
    public class SourceSegmentReference
    {
        static SourceSegmentReference()
        {
            Default = new SourceSegmentReference { SegmentGuid = Guid.Empty };
        }
        
        public SourceSegmentReference() { }

        public virtual Guid SegmentGuid { get; set; }
        public virtual SegmentOperation Operation { get; set; }
        
        public static SourceSegmentReference Default { get; private set; }

        // Not everything comes out clean the first time, so we want to dirty a default instance when
        // we add segments and operations to a source segment so the original default is untouched.
        internal SourceSegmentReference Clone()
        {
            // This uses the overloaded ==, so any instance value-equal to Default (empty Guid,
            // equal Operation) is returned itself rather than copied.
            if (Default == this)
                return this;

            return new SourceSegmentReference
            {
                Operation = Operation,
                SegmentGuid = SegmentGuid
            };
        }

        #region Equality operators and equals/hashcode overrides

        /// <inheritdoc />
        protected bool Equals(SourceSegmentReference other)
        {
            return SegmentGuid.Equals(other.SegmentGuid) && Equals(Operation, other.Operation);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match means a subclass instance never equals a base instance, even with
            // the same values.
            if (obj.GetType() != GetType()) return false;
            return Equals((SourceSegmentReference) obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 mixes the Guid hash before the XOR, and unchecked lets the
                // product wrap instead of throwing.
                return (SegmentGuid.GetHashCode()*397) ^ (Operation != null ? Operation.GetHashCode() : 0);
            }
        }

        public static bool operator ==(SourceSegmentReference left, SourceSegmentReference right)
        {
            // The static object.Equals handles null on either side before calling the override.
            return Equals(left, right);
        }

        public static bool operator !=(SourceSegmentReference left, SourceSegmentReference right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
