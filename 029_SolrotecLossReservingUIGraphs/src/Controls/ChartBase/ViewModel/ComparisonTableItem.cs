/*
 * Wraps an optional catalog reference as a comparison-table entry whose identity is its RPID, with
 * a shared None entry standing for no reference. Equality, hashing and the operators all compare
 * by RPID, so an entry still matches after its reference's short name changes.
 */
using Prirebex.Model;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.ViewModel
{
    class ComparisonTableItem
    {
        public static readonly ComparisonTableItem None = new ComparisonTableItem(null);

        public CatalogItemReference TargetRef { get; private set; }
        /// <summary>
        /// Keeps the last three digits, so RPID 12345 gives 345; null when there is no reference.
        /// </summary>
        public int? DisplayId => TargetRef?.RPID % 1000;
        public string Name => TargetRef?.ShortName ?? " None";

        public ComparisonTableItem(CatalogItemReference targetRef)
        {
            TargetRef = targetRef;
        }

        public bool UpdateIfMatching(CatalogItemReference newRef)
        {
            if (TargetRef == null || newRef == null) return false;
            if (TargetRef.RPID != newRef.RPID) return false;

            // Swaps in the new reference only when the name differs, but returns true on any RPID
            // match.
            if (Name != newRef.ShortName) TargetRef = newRef;

            return true;
        }

        protected bool Equals(ComparisonTableItem other)
        {
            if (TargetRef == null) return other.TargetRef == null;
            if (other.TargetRef == null) return false;

            return TargetRef.RPID == other.TargetRef.RPID;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ComparisonTableItem) obj);
        }

        /// <summary>
        /// Entries without a reference all hash to 0, matching Equals treating them as equal.
        /// </summary>
        public override int GetHashCode() => TargetRef?.RPID ?? 0;

        public static bool operator ==(ComparisonTableItem left, ComparisonTableItem right) => Equals(left, right);
        public static bool operator !=(ComparisonTableItem left, ComparisonTableItem right) => !Equals(left, right);
    }
}
