/*
 * Represents a cell position by row, column and sub-column. Ordering compares row, then column.
 * Equality compares all three indexes. AdjustRow produces a shifted copy.
 */
using System.Collections.Generic;

namespace Prirebex.Model.Interface {

	public class CellIndexes {

		static readonly IComparer<int> intComparer = Comparer<int>.Default;

		public static readonly IComparer<CellIndexes> RowColumnOrder = Comparer<CellIndexes>.Create(RowColumnOrderComparison);
		/// <summary>
		/// A null sorts before any non-null value, and two nulls compare equal. SubCol is ignored,
		/// so cells that differ only in sub-column tie.
		/// </summary>
		public static int RowColumnOrderComparison(CellIndexes x, CellIndexes y) {
			if(object.ReferenceEquals(x, null)) {
				if(!object.ReferenceEquals(y, null))
					return -1;
				return 0;
			} else if(object.ReferenceEquals(y, null)) {
				return 1;
			}
			var r = intComparer.Compare(x.Row, y.Row);
			return r == 0 ? intComparer.Compare(x.Col, y.Col) : r;
		}
		public int Row { get; set; }
		public int Col { get; set; }
		public int SubCol { get; set; }

		public override bool Equals(object obj) {
			if(object.ReferenceEquals(obj, null) || this.GetType() != obj.GetType())
				return false;
			var other = (CellIndexes)obj;
			return this.Row == other.Row && this.Col == other.Col && this.SubCol == other.SubCol;
		}

		public override int GetHashCode() {
			// The hash leaves out SubCol. This stays consistent with Equals, because equal
			// instances always share Row and Col.
			return this.Row ^ this.Col;
		}

		/// <summary>
		/// Returns a new instance and leaves this one unchanged. For example, row 5 with offset -2
		/// gives row 3 with the same Col and SubCol.
		/// </summary>
		public CellIndexes AdjustRow(int rowOffset) {
			return new CellIndexes() {
				Col = Col,
				SubCol = SubCol,
				Row = Row + rowOffset
			};
		}

	}
}
