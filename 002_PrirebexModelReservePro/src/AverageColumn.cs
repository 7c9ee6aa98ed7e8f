/*
 * Presents a read-only computed series whose value at each index is the weighted mean of the
 * WeightedValue items the accessor delegate yields for that index. Count and number format are
 * taken from the supplied series base. Writing a value throws, note operations do nothing, and the
 * only aggregate it supports is Sum.
 */
using Prirebex.Model.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prirebex.Model.ReservePro {
	class AverageColumn : ISeriesModel, IFormatStringProvider {
		private Func<int, IEnumerable<WeightedValue>> _valueAccessor;
		private ISeriesBase _seriesBase;

		public AverageColumn(ISeriesBase seriesBase, Func<int, IEnumerable<WeightedValue>> valueAccessor, string title) {
			_seriesBase = seriesBase;
			_valueAccessor = valueAccessor;
			Title = title;
		}

		public bool IsReferenceSource => true;
		public IList<FormulaToken> Formula => FormulaHelper.Empty;
		public bool IsHidden => false;
		public IEnumerable<ITableReference> SourceTables => Enumerable.Empty<ITableReference>();
		public string NumberFormat => _seriesBase.NumberFormat;
		public string Title { get; }
		public SeriesType Type => SeriesType.Unweighted;
		public void DeleteCellNote(int x) { }
		/// <summary>
		/// Sum is computed by AggregateCalculator over this series, and subIndex is ignored. Every
		/// other function returns NaN.
		/// </summary>
		public double GetAggregate(AggregateFunctions agFunc, int subIndex) {
			switch (agFunc) {
			case AggregateFunctions.Sum: return AggregateCalculator.Sum(this);
			default: return double.NaN;
			}
		}
		public string GetCellNote(int x) => string.Empty;
		public CellState GetCellState(int x) => CellState.Standard;
		public int GetCount() => _seriesBase.GetCount();
		/// <summary>
		/// Items whose product is NaN are skipped, and their weights are not counted. For example,
		/// (10, w2), (NaN, w1) and (4, w1) give 24/3 = 8. If no weight is accumulated, the result
		/// is 0 instead of a division by zero.
		/// </summary>
		public DoubleValue GetValue(int x) {
			double sum = 0;
			double weightSum = 0;
			foreach (var weightValue in _valueAccessor(x)) {
				double prod = weightValue.Value * weightValue.Weight;
				if (double.IsNaN(prod))
					continue;
				sum += prod;
				weightSum += weightValue.Weight;
			}
			return weightSum == 0 ? 0 : sum / weightSum;
		}
		public bool HasCellNote(int x) => false;
		public void InsertOrUpdateCellNote(int x, string note) { }
		public void SetValue(int x, double val) {
			throw new InvalidOperationException();
		}

		public void Compress(Compression compression) { }

        public int GetCurrentCount() {
            throw new NotSupportedException();
        }
    }
}
