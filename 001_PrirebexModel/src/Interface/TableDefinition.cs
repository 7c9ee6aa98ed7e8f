using System;
using System.Collections.Generic;

namespace Prirebex.Model.Interface {
    /// <summary>
    /// Value object for a table's display settings, with equality based on its property values
    /// rather than on reference identity.
    /// </summary>
    public class TableDefinition {
        public bool DisplayDecimals { get; set; }

        public DisplayType DisplayType { get; set; }

        public IList<FormulaToken> Formula { get; set; }

        public bool HasSDF { get; set; }

        public bool IsResizable { get; set; }

        public string Name { get; set; }

        public ValueShape Shape { get; set; }

        public string ShortName { get; set; }

        public DataObjectType TableType { get; set; }

        public ExhibitType ExhibitType { get; set; }

        public bool FdaDisplayTotals { get; set; }

        /// <summary>
        /// Compares all eleven properties. Formula is compared through FormulaHelper rather than by
        /// list reference. The caller must pass a non-null instance.
        /// </summary>
        protected bool Equals(TableDefinition other) {
            return this.DisplayDecimals.Equals(other.DisplayDecimals) && this.DisplayType == other.DisplayType && FormulaHelper.Equals(this.Formula ,other.Formula) && this.HasSDF.Equals(other.HasSDF) && this.IsResizable.Equals(other.IsResizable) && string.Equals(this.Name, other.Name) && this.Shape == other.Shape && string.Equals(this.ShortName, other.ShortName) && this.TableType == other.TableType && this.ExhibitType == other.ExhibitType && this.FdaDisplayTotals == other.FdaDisplayTotals;
        }

        public override bool Equals(object obj) {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact runtime type match, so a derived instance never equals a base one,
            // even with the same values.
            if (obj.GetType() != this.GetType()) return false;
            return this.Equals((TableDefinition) obj);
        }

        /// <summary>
        /// Combines ten of the eleven compared values by multiplying by 397 and XOR-ing each in
        /// turn. Objects that compare equal still get equal hashes.
        /// </summary>
        public override int GetHashCode() {
            // Lets the multiplications wrap on overflow instead of throwing in a checked build.
            unchecked {
                var hashCode = this.DisplayDecimals.GetHashCode();
                hashCode = (hashCode*397) ^ (int) this.DisplayType;
                // Formula contributes only its length, so null and empty lists both add 0.
                hashCode = (hashCode*397) ^ (this.Formula != null ? this.Formula.Count : 0);
                hashCode = (hashCode*397) ^ this.HasSDF.GetHashCode();
                hashCode = (hashCode*397) ^ this.IsResizable.GetHashCode();
                hashCode = (hashCode*397) ^ (this.Name != null ? this.Name.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (int) this.Shape;
                hashCode = (hashCode*397) ^ (this.ShortName != null ? this.ShortName.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (int) this.TableType;
                hashCode = (hashCode*397) ^ (int) this.ExhibitType;
                return hashCode;
            }
        }

        public static bool operator ==(TableDefinition left, TableDefinition right) {
            // Resolves to the static object.Equals. Two nulls are equal, one null is not, and
            // otherwise it calls the overridden Equals.
            return Equals(left, right);
        }

        public static bool operator !=(TableDefinition left, TableDefinition right) {
            return !Equals(left, right);
        }
    }
}
