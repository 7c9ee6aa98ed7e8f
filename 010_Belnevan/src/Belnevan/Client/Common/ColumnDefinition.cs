/*
 * Holds one column's display and formula settings as a mutable data item with value equality.
 * Equals compares every property, using FormulaHelper for Formula, while SameDefinition makes the
 * same comparison but ignores Id. The == and != operators go through the same value comparison.
 */
using System.Collections.Generic;
using Prirebex.Model;
using Prirebex.Model.Interface;

namespace Belnevan.Client.Common
{
	public class ColumnDefinition : IColumnDataItem
	{
		/// <summary>
		/// New columns start read-only; every other property keeps its default value.
		/// </summary>
		public ColumnDefinition() {
			IsReadOnly = true;
		}
		public int Id {get;set;}

		public string Name {get;set;}

		public string Header {get;set;}

		public IList<FormulaToken> Formula {get;set;}

		public bool Hidden {get;set;}

		public bool IsReadOnly {get; set;}

		public TotalingType TotalingType {get;set;}

        public DisplayDecimals ShowDecimals {get;set;}

        public DisplayType DisplayType { get; set; }

        public StatisticsType IncludedStatistics { get; set; }

        /// <summary>
        /// Expects other to be non-null; the public Equals override checks for null and for the
        /// exact type before calling this.
        /// </summary>
        protected bool Equals(ColumnDefinition other)
        {
            return Id == other.Id && string.Equals(Name, other.Name) && string.Equals(Header, other.Header) &&
                   FormulaHelper.Equals(Formula, other.Formula) && Hidden.Equals(other.Hidden) && IsReadOnly.Equals(other.IsReadOnly) &&
                   TotalingType == other.TotalingType && ShowDecimals == other.ShowDecimals && DisplayType == other.DisplayType &&
                   IncludedStatistics == other.IncludedStatistics;
        }

        /// <summary>
        /// Compares Definitions but without the Id
        /// </summary>
        /// <param name="other">The ColumnDefinition to compare.</param>
        /// <returns>true if columns are the same</returns>
        public bool SameDefinition(ColumnDefinition other)
        {
            // Two columns that differ only in Id give true here but false from Equals; other must
            // not be null.
            return string.Equals(Name, other.Name) && string.Equals(Header, other.Header) &&
                   FormulaHelper.Equals(Formula, other.Formula) && Hidden.Equals(other.Hidden) && IsReadOnly.Equals(other.IsReadOnly) &&
                   TotalingType == other.TotalingType && ShowDecimals == other.ShowDecimals && DisplayType == other.DisplayType &&
                   IncludedStatistics == other.IncludedStatistics;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The runtime types must match exactly, so an instance of a subclass never equals a
            // plain ColumnDefinition.
            if (obj.GetType() != GetType()) return false;
            return Equals((ColumnDefinition) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Fields are combined by multiplying by 397 and XOR-ing, with overflow wrapping
                // inside unchecked. Formula contributes only its token count, so any two
                // three-token formulas add the same value.
                var hashCode = Id;
                hashCode = (hashCode*397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Header != null ? Header.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Formula != null ? Formula.Count : 0);
                hashCode = (hashCode*397) ^ Hidden.GetHashCode();
                hashCode = (hashCode*397) ^ IsReadOnly.GetHashCode();
                hashCode = (hashCode*397) ^ (int) TotalingType;
                hashCode = (hashCode*397) ^ (int) ShowDecimals;
                hashCode = (hashCode*397) ^ (int) DisplayType;
                hashCode = (hashCode*397) ^ (int) IncludedStatistics;
                return hashCode;
            }
        }

        public static bool operator ==(ColumnDefinition left, ColumnDefinition right)
        {
            // With two arguments this resolves to the static object.Equals, which handles null on
            // either side and then uses the override above, so two nulls compare equal.
            return Equals(left, right);
        }

        public static bool operator !=(ColumnDefinition left, ColumnDefinition right)
        {
            return !Equals(left, right);
        }
    }
}
