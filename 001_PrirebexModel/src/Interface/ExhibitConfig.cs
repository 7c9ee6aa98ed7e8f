/*
 * Holds the settings for an exhibit: default factor, ceiling, floor, manual and default factor
 * references, interpolated factors, history, a tail-analysis source and smoothing ranges.
 * FactorConfig pairs a manual factor array with a per-index map of exhibit references.
 */
namespace Prirebex.Model.Interface {
	using Model;
	using System.Collections.Generic;
	using System.Linq;

	public struct FactorConfig {
		public double[] Manual { get; set; }
		public IDictionary<int, ExhibitReference> Default { get; set; }
	}
	public class ExhibitConfig {
		public double DefaultFactor { get; set; }
		public double Ceiling { get; set; }
		public double Floor { get; set; }

		public FactorConfig Factors { get; set; }
		public FactorConfig InterpolatedFactors { get; set; }
		public HistoricalFactor[] History { get; set; }
		public ExhibitReference TailAnalysisSource { get; set; }
		public ExhibitSmoothingRange[] SmoothingRanges { get; set; }

		public ExhibitConfig() { }
		/// <summary>
		/// The arrays and dictionaries are stored by reference. History and smoothing ranges are
		/// materialised into arrays, and a null argument stays null.
		/// </summary>
		public ExhibitConfig(double[] manual, IDictionary<int, ExhibitReference> autoSelectRefs,
			double[] interpolatedManual, IDictionary<int, ExhibitReference> interpolatedAutoSelectRefs, 
			IEnumerable<HistoricalFactor> history, IEnumerable<ExhibitSmoothingRange> smoothingRanges) {
			this.Factors = new FactorConfig() { Manual = manual, Default = autoSelectRefs };
			this.InterpolatedFactors = new FactorConfig() { Manual = interpolatedManual, Default = interpolatedAutoSelectRefs };
			this.History = history != null ? history.ToArray() : null;
			this.SmoothingRanges = smoothingRanges != null ? smoothingRanges.ToArray() : null;
		}
	}

	public class ExhibitSmoothingRange {
		public ExhibitSmoothingType SmoothingType { get; set; }
		public ExhibitBlockType BlockType { get; set; }
		public int Row { get; set; }
		public int StartingColumn { get; set; }
		public int EndingColumn { get; set; }
		/// <summary>
		/// The column range is inclusive at both ends. For example, columns 2 to 4 give 3.
		/// </summary>
		public int NumberOfColumns() {
			return EndingColumn - StartingColumn + 1;
		}
	}
}
