/*
 * Turns an exposure triangle into a one-dimensional series with one cell per row or per column.
 * GetCellsData first finds which rows and columns have any cell not CoveredByMinMaxDates. If only
 * the first row has one, it reads row 0 across the development columns (Horizontal). If only the
 * first column has one, it reads column 0 down the exposure rows (Vertical). Otherwise it takes,
 * for each recent row, the rightmost usable cell (Diagonal). The chosen shape sets
 * AxisLabelsPosition, which then drives Name and the label axis. The cells are cached for
 * GetValue, and SetValue ignores writes.
 */
using System;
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
	/// <summary>
	/// Represents a data of exposure triangle converted to form of 1D last diagonal. 
	/// </summary>
	public class LastDiagonalInputModelAdapter : InputModelAdapterBase, ILastDiagonalInputModelAdapter
	{
		/// <summary>
		/// Stays null until GetCellsData runs, and GetValue depends on it being filled.
		/// </summary>
		List<ICellData> _cachedCells = null;
		public AxisLabelsPosition AxisLabelsPosition { get; private set; }
		public LastDiagonalInputModelAdapter(IInputModelSeriesProvider provider)
			:base(provider)
		{
			// NumChartRecentRows limits which rows appear, so a change to it triggers a data
			// update.
			Anchors.Add(DisplaySettings.WhenPropertyChanged(x => x.NumChartRecentRows, settings => ForceDataUpdate()));
		}

		public override string Name
		{
			get
			{
				switch (AxisLabelsPosition)
				{
					case AxisLabelsPosition.Horizontal:
						return SeriesProvider.CatalogRefShortName;
					case AxisLabelsPosition.Vertical:
						return SeriesProvider.CatalogRefName;
					case AxisLabelsPosition.Diagonal:
						return "Last Diagonal";
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}
		public override string ChartDataType
		{
			get
			{
				return "InputLastDiagonal";
			}
		}
		public override string GetFormattedLabel(int index)
		{
			// Vertical and Diagonal series label each point by exposure period, while Horizontal
			// labels by development period.
			IDateAxis axis = (AxisLabelsPosition == AxisLabelsPosition.Vertical || AxisLabelsPosition == AxisLabelsPosition.Diagonal) ? SourceModel.ExposureAxis : SourceModel.DevelopmentAxis;
			DateTime dt;
			if (DateTime.TryParse(axis.GetLabel(index), out dt))
			{
				// When the exposure axis has an all-prior row, the first exposure label is shown
				// as "Prior". This applies only if that label parses as a date.
				if (axis == SourceModel.ExposureAxis && SourceModel.ExposureAxis.HasAllPrior && index == 0)
				{
					return "Prior";
				}
				return dt.ToString(DisplaySettings.DateFormat);
			}
			// A label that does not parse as a date is returned unchanged.
			return axis.GetLabel(index);
		}
		protected override IEnumerable<ICellData> GetCellsData()
		{
			int exposureCount = SourceModel.ExposureAxis.Count;
			int developmentCount = SourceModel.DevelopmentAxis.Count;

			List<bool> existingRows = GetExistingRows(exposureCount, developmentCount);
			List<bool> existingCols = GetExistingCols(developmentCount, exposureCount);
			
			// The horizontal test runs first, so a triangle whose only present cell is (0,0) is
			// treated as Horizontal.
			if (existingRows.FirstOrDefault())
			{
				if (existingRows.Skip(1).All(exists => !exists))
				{
					return GetCellsDataForHorizontal(developmentCount);
				}
			}
			if (existingCols.FirstOrDefault())
			{
				if (existingCols.Skip(1).All(exists => !exists))
				{
					return GetCellsDataForVertical(exposureCount);
				}
			}
			return GetCellsDataForDiagonal(exposureCount, developmentCount);
		}
		private IEnumerable<ICellData> GetCellsDataForDiagonal(int exposureCount, int developmentCount)
		{
			// A null setting means all rows. With 10 exposure rows and a setting of 3, rows 7, 8
			// and 9 are used. With a setting of 12, the range starts at -2 and the negative rows
			// are filtered out, leaving rows 0 to 9.
			int numRows = DisplaySettings.NumChartRecentRows ?? exposureCount;
			AxisLabelsPosition = AxisLabelsPosition.Diagonal;
			_cachedCells = Enumerable.Range(exposureCount - numRows, numRows)
							.Where(row => row >= 0)
							.Select(row =>
							{
								// Scans from the last development column backwards, so the first
								// cell that is neither covered nor excluded is that row's latest
								// point. A row with no such cell yields null and is dropped.
								for (int col = developmentCount - 1; col >= 0; col--)
								{
									if (Triangle.GetCellState(row, col) != CellState.CoveredByMinMaxDates && !GetExcluded(row, col))
										return new DataCell<double>(this, row, col, row, row);
								}
								return null;
							})
							.Where(cell => cell != null)
							.OrderBy(cell => cell.Index)
							.OfType<ICellData>().ToList();
			return _cachedCells;
		}
		private IEnumerable<ICellData> GetCellsDataForVertical(int exposureCount)
		{
			int numRows = DisplaySettings.NumChartRecentRows ?? exposureCount;
			AxisLabelsPosition = AxisLabelsPosition.Vertical;
			_cachedCells = (from row in Enumerable.Range(exposureCount - numRows, numRows)
							where row >= 0
							where Triangle.GetCellState(row, 0) != CellState.CoveredByMinMaxDates
							where !GetExcluded(row, 0)
							select new DataCell<double>(this, row, 0, row, row)).OfType<ICellData>().ToList();
			return _cachedCells;
		}
		private IEnumerable<ICellData> GetCellsDataForHorizontal(int developmentCount)
		{
			// NumChartRecentRows is not applied here, and the range always starts at column 0.
			int numCols = developmentCount;
			AxisLabelsPosition = AxisLabelsPosition.Horizontal;
			_cachedCells = (from col in Enumerable.Range(developmentCount - numCols, numCols)
							where col >= 0
							where Triangle.GetCellState(0, col) != CellState.CoveredByMinMaxDates
							where !GetExcluded(0, col)
							select new DataCell<double>(this, 0, col, col, col)).OfType<ICellData>().ToList();
			return _cachedCells;
		}
		private List<bool> GetExistingCols(int developmentCount, int exposureCount)
		{
			// A column counts as existing if any of its cells is not CoveredByMinMaxDates;
			// exclusions are not considered here.
			return Enumerable.Range(0, developmentCount)
							.Select(col => Enumerable.Range(0, exposureCount).Any(row =>	Triangle.GetCellState(row, col) != CellState.CoveredByMinMaxDates))
							.ToList();
		}
		private List<bool> GetExistingRows(int exposureCount, int developmentCount)
		{
			// Same test per row: a row exists if any cell across the development columns is not
			// CoveredByMinMaxDates.
			return Enumerable.Range(0, exposureCount)
							 .Select(row => Enumerable.Range(0, developmentCount)
							 .Any(col =>Triangle.GetCellState(row, col) != CellState.CoveredByMinMaxDates)).ToList();
		}

		public override double GetValue(int row, int col)
		{
			// Reads through the cached cell that matches the given row and column. If no cached
			// cell matches, LookupCell throws ArgumentOutOfRangeException.
			ICellData cell = LookupCell(row, col);
			return base.GetValue(cell.Row, cell.Column);
		}

		private ICellData LookupCell(int row, int col)
		{
			ICellData cell = _cachedCells.FirstOrDefault(c => c.Row == row && c.Column == col);
			if (cell == null)
				throw new ArgumentOutOfRangeException("col or row");
			return cell;
		}

		public override void SetValue(int row, int col, double value)
		{
			// Writes are ignored, so the series is read-only.
			return;
		}
	}
}
