/*
 * Holds summary report display options and the ultimates chosen for columns. SelectedUltimate
 * keeps oldest, middle and latest factors, and AdjustLatest resizes the latest list to a period
 * count.
 */
namespace Prirebex.Model.ReservePro {
	using System.Collections.Generic;
	using System.Linq;

	public class SummaryReportOptions {
		public bool ShowAverage;
		public bool ShowWeightedAverage;
		/// <summary>
		/// Always reports true, and assignments are discarded.
		/// </summary>
		public bool ShowWeights { get => true; set { } }
		public bool ShowSelected;
		public int? Floor { get; set; }
		public bool UseFloor { get; set; }
		/// <summary>
		/// The order of the items in this array corresponds to order of displayed columns in the summary.
		/// </summary>
		public SelectedUltimate[] IncludedUltimates;
		public List<CatalogItemReference> AvailableUltimates;
		public int RowCount;

		public IDictionary<CatalogItemReference, SelectedUltimate> AsDictionary(IEqualityComparer<CatalogItemReference> comparer) {
			// Throws if IncludedUltimates is null or if two entries share an Ultimate under the
			// comparer.
			return IncludedUltimates.ToDictionary(a => a.Ultimate, comparer);
		}
	}

	public class SelectedUltimate {
		public CatalogItemReference Ultimate { get; set; }
		public List<double> Oldest;
		public double Middle;
		public List<double> Latest;
		public SelectedUltimate() {
			// Middle defaults to 1.0 and is the padding value used by AdjustLatest. Oldest starts
			// null.
			this.Middle = 1.0;
			this.Latest = new List<double>();
		}
		public void AdjustLatest(int numPeriods) {
			if (Latest == null) {
				// A null list only gets a capacity and is left empty, not padded.
				this.Latest = new List<double>(numPeriods);
			} else {
				while (Latest.Count < numPeriods) {
					// Pads and trims at the front. For example, [a, b] with Middle 1.0 resized to
					// 4 gives [1, 1, a, b], and resized to 1 gives [b].
					Latest.Insert(0, this.Middle);
				}
				while (Latest.Count > numPeriods) {
					Latest.RemoveAt(0);
				}
			}
		}
	}
}
