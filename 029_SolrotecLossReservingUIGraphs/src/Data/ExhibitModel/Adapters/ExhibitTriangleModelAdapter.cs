/*
 * Charts the Historical triangle of an exhibit model for one exposure period, or, when a column is
 * mapped, for one development column read across the exposure periods. In column mode the row and
 * column are swapped before each model call, so callers always use the adapter's own orientation.
 * The recent-rows setting controls IsEnabled for row series and trims the earliest cells for
 * column series. This series cannot be used to set defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Cells;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters
{
    public sealed class ExhibitTriangleModelAdapter : ExhibitDataModelAdapter, IExhibitTriangleModelAdapter
    {
        public ExhibitTriangleModelAdapter(IExhibitModelSeriesProvider provider, int periodIndexInSource, int? mappedToColumn)
            : base(provider, ExhibitBlockType.Historical, periodIndexInSource, mappedToColumn)
        {
            // Enabled state is recomputed when the recent-rows setting changes, and once now for
            // the starting value.
            Anchors.Add(provider.DisplaySettings.WhenPropertyChanged(
                x => x.NumChartRecentRows,
                x =>
                {
                    UpdateExcluded();
                }));
            UpdateExcluded();
        }

        public override bool CanSetDefaults => false;

        public override string Name => !IsPrior ? GetTitle(RowIndex) : Resources.PriorAxisItemText;

        public override string GetTitle(int row)
        {
            // A column series is titled with the model's column label. A row series is titled with
            // the year taken from the exposure label.
            return (MappedToColumn.HasValue) ?
                SourceModel.GetColumnLabel(row) :
                LabelsNames.GetYearByDateString(DisplaySettings, SourceModel.ExposureAxis.GetLabel(row));
        }

        public void SetExcluded(int row, int col, bool excluded)
        {
            // Coordinates are checked in the adapter's orientation before they are swapped into
            // model order.
            CheckCoords(row, col);
            if (MappedToColumn.HasValue)
                Swap(ref row, ref col);
            SourceModel.SetExcluded(row, col, excluded);
        }

        public bool GetExcluded(int row, int col)
        {
            CheckCoords(row, col);
            if (MappedToColumn.HasValue)
                Swap(ref row, ref col);
            return SourceModel.GetExcluded(row, col);
        }

        public override double GetValue(int row, int col)
        {
            // GetCellState does its own swap, so this check passes the coordinates unswapped and
            // the swap comes only after it.
            if (GetCellState(row, col) == CellState.Null)
                return double.NaN;
            if (MappedToColumn.HasValue)
                Swap(ref row, ref col);
            return SourceModel.GetValue(row, col);
        }

        public override Prirebex.Model.Interface.CellState GetCellState(int row, int col)
        {
            if (MappedToColumn.HasValue)
                Swap(ref row, ref col);
            return SourceModel.GetCellState(ExhibitBlockType.Historical, row, col);
        }

        protected override void ForceDataUpdate()
        {
            // Enabled state is refreshed before the base rebuild, so the rebuilt cells see the
            // current setting.
            UpdateExcluded();
            base.ForceDataUpdate();
        }

        protected override IEnumerable<ICellData> GetCellsData()
        {
            var exposureLength = SourceModel.ExposureAxis.Count;
            var developmentLength = SourceModel.DevelopmentAxis.Count;
            var asColumns = MappedToColumn.HasValue;
            var possibleColumnsCount = asColumns ? exposureLength : developmentLength;
            var results = new List<ICellData>();
            var row = MappedToColumn ?? RowIndex;
            // For a column series, excluded cells are dropped along with NaN cells.
            var nonEmptyCols =
                Enumerable.Range(0, possibleColumnsCount)
                .Where(col => !double.IsNaN(GetValue(row, col)))
                .Where(col => !asColumns || !GetExcluded(row, col) || IsPrior)
                .ToList();
            var numRecentRows = DisplaySettings.NumChartRecentRows ?? nonEmptyCols.Count;
            // Only column series are trimmed, and by column index. With 8 non-empty columns (0 to
            // 7) and 3 recent rows, needToCut is 5, so columns 5 to 7 remain. A null setting cuts
            // nothing.
            var needToCut = nonEmptyCols.Count - numRecentRows;
            nonEmptyCols
                .Where(col =>
                {
                    if (asColumns && (needToCut > col))
                        return false;
                    return true;
                })
                .ForEach(col => results.Add(new ExhibitTriangleDataCell(this, row, col, col + (ZeroFirst ? 1 : 0), col, IsPrior)));
            if (ZeroFirst && results.Count > 0)
                results.Insert(0, new DataCellExhibitStub(this, 0.0, string.Empty, RowIndex, 0));
            return results;
        }

        private bool IsPrior
        {
            get
            {
                // Only a row series at row 0 of an axis with an all-prior item counts as prior.
                return RowIndex == 0 &&
                    SourceModel.ExposureAxis.HasAllPrior && !this.MappedToColumn.HasValue;
            }
        }

        private void UpdateExcluded()
        {
            if (!this.MappedToColumn.HasValue)
            {
                int exposureCount = this.SourceModel.ExposureAxis.Count;
                // With 10 exposure periods and 3 recent rows, rows 7 to 9 are enabled. A null
                // setting enables every row. Column series keep their current state.
                this.IsEnabled = this.RowIndex >= exposureCount - (this.DisplaySettings.NumChartRecentRows ?? exposureCount);
            }
        }

        private void CheckCoords(int row, int column)
        {
            int exposureLength = SourceModel.ExposureAxis.Count;
            int developmentLength = SourceModel.DevelopmentAxis.Count;
            // In column mode the row bound is the development axis and the column bound is the
            // exposure axis.
            int rowLength = MappedToColumn.HasValue ? developmentLength : exposureLength;
            int columnLength = MappedToColumn.HasValue ? exposureLength : developmentLength;
            if (row < 0 || row >= rowLength)
                throw new ArgumentOutOfRangeException(nameof(row));
            if (column < 0 || column >= columnLength)
                throw new ArgumentOutOfRangeException(nameof(column));
        }

        private void Swap<T>(ref T row, ref T col)
        {
            var temp = row;
            row = col;
            col = temp;
        }

        public bool CanExclude(int row, int col)
        {
            CheckCoords(row, col);
            if (MappedToColumn.HasValue)
                Swap(ref row, ref col);
            // Cells inside a smoothing range of the Historical block cannot be excluded.
            return !SourceModel.IsInASmoothingRange(ExhibitBlockType.Historical, row, col);
        }
    }
}
