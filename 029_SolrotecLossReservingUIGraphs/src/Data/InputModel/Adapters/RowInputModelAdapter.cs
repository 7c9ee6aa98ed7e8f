/*
 * Presents one exposure row of the input triangle as a series across development periods. Cells
 * start with a stub at position 0, followed by each development column that is neither excluded
 * nor NaN. When the recent-rows setting changes and the row is not mapped to a column,
 * ForceDataUpdate can switch the row off instead of rebuilding its data.
 */
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Cells;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Syncfusion.Linq;

namespace Solrotec.LossReserving.UI.Graphs.Data.InputModel.Adapters 
{
	public class RowInputModelAdapter : InputModelAdapterBase 
	{
		/// <summary>
		/// The exposure row this series reads. It is fixed at construction and exposed as RowIndex.
		/// </summary>
		private readonly int _index;
		public RowInputModelAdapter(ISeriesProvider provider, int index)
			: base(provider) 
		{
			_index = index;
			// The recent-rows window decides whether this row stays enabled, so changing it reruns
			// ForceDataUpdate.
			Anchors.Add(DisplaySettings.WhenPropertyChanged(x => x.NumChartRecentRows, x => ForceDataUpdate()));
		}

		public override string Name 
		{
			get 
			{
				// When the helper reports a prior row, the series is named "Prior" instead of a
				// year taken from the exposure label.
				if (Helper.HasAllPrior(this, RowIndex))
					return "Prior";
				return LabelsNames.GetYearByDateString(DisplaySettings, SourceModel.ExposureAxis.GetLabel(_index));
			}
		}
		public int RowIndex 
		{
			get { return _index; }
		}

		public override string ChartDataType 
		{
			get 
			{
				return "InputTriangleData";
			}
		}

		public override double GetValue(int row, int col) 
		{
			// Excluded cells read as NaN, which GetCellsData then drops.
			if (GetExcluded(row, col))
			{
				return double.NaN;
			}
			return base.GetValue(row, col);
		}

		public override string GetFormattedLabel(int index) 
		{
			if (index == 0 && SourceModel.DevelopmentAxis.HasAllPrior==true)
				return "Prior";
			// A development label that is not an integer is shown as 0.
			return GetSeriesValues(index).ToString();
		}

		protected override void ForceDataUpdate() 
		{
			// This runs only when the row is unmapped, enabled and not force-included. Example:
			// with 10 exposures and a setting of 3, rows 7 to 9 stay enabled and lower rows are
			// disabled. This branch skips the base update and never re-enables a row.
			if (!MappedToColumn.HasValue && IsEnabled && !ForceInclude)
				IsEnabled = (RowIndex >= SourceModel.ExposureAxis.Count - (DisplaySettings.NumChartRecentRows ?? SourceModel.ExposureAxis.Count));
			else
				base.ForceDataUpdate();
			OnPropertyChanged("IsVisible");
		}

		protected override IEnumerable<ICellData> GetCellsData() 
		{
			// num runs from 1 to the development count and maps to column num - 1. Example: 5
			// development periods give columns 0 to 4, minus excluded or NaN ones.
			List<DataCell<double>> result =
				Enumerable.Range(1, SourceModel.DevelopmentAxis.Count)
				      .Where(num => !GetExcluded(_index, num - 1))
				      .Where(num => !double.IsNaN(GetValue(_index, num - 1)))
				      .Select(num => new DataCell<double>(this, _index, num - 1, num, num - 1))
				      .ToList();
			// The stub always occupies position 0, even when row 0's first column was skipped or
			// the result is otherwise empty.
			result.Insert(0, new DataCellStub(this, _index, 0, 0, 0));
			return result;
		}
		protected override bool SatisfiesNumChartRecentRows() 
		{
			// A row mapped to a column always passes. Otherwise it uses the same window test as
			// ForceDataUpdate, and a null DisplaySettings or setting means every row passes.
			return MappedToColumn != null || RowIndex >= SourceModel.ExposureAxis.Count - (DisplaySettings?.NumChartRecentRows ?? SourceModel.ExposureAxis.Count);
		}

		private int GetSeriesValues(int index) 
		{
			int result;
			if (!int.TryParse(SourceModel.DevelopmentAxis.GetLabel(index), out result))
				return 0;
			return result;
		}
	}
}
