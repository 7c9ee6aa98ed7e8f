/*
 * Pairs an exhibit reference with its exhibit type and compares and hashes the pair by value,
 * relying on ExhibitReference for the reference part.
 */
using System;

namespace Prirebex.Model.Interface {
    public class TypedExhibitReference {
        public ExhibitReference Reference { get; }
        public ExhibitType ExhibitType { get; }

        public TypedExhibitReference(ExhibitReference exRef, ExhibitType exType) {
            // Rejecting null here keeps Reference non-null, which Equals and GetHashCode rely on
            // when they call it without a check.
            if (exRef == null)
                throw new ArgumentException("exRef");

            this.Reference = exRef;
            this.ExhibitType = exType;
        }

        protected bool Equals(TypedExhibitReference other) {
            return other.Reference.Equals(this.Reference) && this.ExhibitType == other.ExhibitType;
        }

        public override bool Equals(object obj) {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return this.Equals((TypedExhibitReference) obj);
        }

        public override int GetHashCode() {
            unchecked {
                return this.Reference.GetHashCode() ^ ((int) this.ExhibitType*397);
            }
        }
    }
}
