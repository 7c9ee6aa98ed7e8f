/*
 * Exposes the selected values of an exhibit's best-estimate block as a chart series, either one
 * point per development column or one point per label position of a single mapped column.
 * GetCellsData creates linked cells, and GetValue reads back through those cells. SetValue writes
 * only row 0, into the model's Selected row, after checking the column. Only initialisation, data
 * and selection updates from the source table are passed on to the base refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xaml;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Cells;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.ViewModel;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters
{
    public class SelectedAsDefaultDataAdapter : ExhibitDataModelAdapter, ISelectedAsDefaultDataAdapter
    {
        public SelectedAsDefaultDataAdapter(ISeriesProvider provider, Int32? column) :
            base(provider, ExhibitBlockType.BestEstimateBlock, 0, column)
        {
            _mappedToColumn = column;
            UseSelectedAsName = false;
        }

        public override String Name
        {
            get
            {
                // By default the series is named after the project valuation date in short date
                // format; with no ObjectManager instance, the name ends after "Selections at ".
                if (!UseSelectedAsName)
                {
                    return "Selections at " + ObjectManager.Instance?.ProjectSettings.ValuationDate.ToString("d");
                }

                return "Selected";
            }
        }

        public bool UseSelectedAsName { get; set; }

        public override Boolean AllCellsSelected { get; }

        public override string GetTitle(int row)
        {
            // This is the reverse of the box-whisker adapter: a mapped column uses column labels,
            // and an unmapped one uses exposure years.
            if (MappedToColumn != null)
            {
                return SourceModel.GetColumnLabel(row);
            }

            return LabelsNames.GetYearByDateString(DisplaySettings, SourceModel.ExposureAxis.GetLabel(row));
        }

        /// <summary>
        /// Only row 0 is writable; col must equal the mapped column, or lie within the development
        /// axis when the adapter is not mapped.
        /// </summary>
        public override void SetValue(int row, int col, double value)
        {
            if (row != 0)
                throw new ArgumentOutOfRangeException(nameof(row));

            if (MappedToColumn != null && col != MappedToColumn)
                throw new ArgumentOutOfRangeException(nameof(col));

            if (MappedToColumn == null)
            {
                if (col < 0 || col >= SourceModel.DevelopmentAxis.Count)
                    throw new ArgumentOutOfRangeException(nameof(col));
            }

            SourceModel.Selected.SetValue(col, value);
        }

        public override double GetValue(int row, int col)
        {
            // When several cells match, the first one wins; when none match, the result is NaN.
            var cells = Values.Where(c => c.Row == row && c.Column == col).ToList();
            return (double)(cells.Any() ? cells.First().GetValue() : double.NaN);
        }

        public override CellState GetCellState(int row, int col)
        {
            // A numeric value maps to EmptyNA and NaN maps to EmptyFill, the opposite of the other
            // adapters' mapping.
            return !double.IsNaN(GetValue(row, col)) ? CellState.EmptyNA : CellState.EmptyFill;
        }

        protected override IEnumerable<ICellData> GetCellsData()
        {
            // A residual exhibit shown as box whiskers drops its last development column from the
            // selection series.
            var skippedColumns = SourceModel.ExhibitType == ExhibitType.Residual && SeriesProvider.DataSourceType == DataSourceType.BoxWhiskers ? 1 : 0;

            if (MappedToColumn == null)
            {
                // Since MappedToColumn is null here, each cell is linked to column num.
                return Enumerable.Range(0, SourceModel.DevelopmentAxis.Count - skippedColumns).Select(num => new ExhibitLinkedCellData(this, MappedToColumn ?? num, num)).ToList();
            }

            int minLabelsPosition = 0;
            int maxLabelsPosition = -1;

            var exhibitModelSeriesProvider = SeriesProvider as IExhibitModelSeriesProvider;

            if (exhibitModelSeriesProvider != null)
            {
                var count = exhibitModelSeriesProvider.LabelsSource?.Count;
                // A null label count compares as false, so the defaults hold when there is no
                // provider or no labels.
                if (count > 0)
                {
                    minLabelsPosition = exhibitModelSeriesProvider.LabelsSource.Min(ls => ls.Position);
                    maxLabelsPosition = exhibitModelSeriesProvider.LabelsSource.Max(ls => ls.Position);
                }
            }

            // The range covers every position from min to max, gaps included; for positions 2, 5
            // and 3 it yields four cells, 2 through 5. With the defaults 0 and -1 the count is 0,
            // so no cells are made.
            return Enumerable.Range(minLabelsPosition, maxLabelsPosition - minLabelsPosition + 1).Select(num => new ExhibitLinkedCellData(this, MappedToColumn.Value, num)).ToList();
        }

        protected override bool SatisfiesNumChartRecentRows()
        {
            // Always reports true, in place of the base class's recent-row check.
            return true;
        }

        protected override void OnSourceTableUpdate(TableUpdate update)
        {
            // Any other update type is ignored, so it never triggers a refresh of this series.
            if (update.UpdateType == RpUpdateType.Init ||
                update.UpdateType == RpUpdateType.Reinit ||
                update.UpdateType == RpUpdateType.Data ||
                update.UpdateType == RpUpdateType.Selections ||
                update.UpdateType == RpUpdateType.AllSelectionsByCol ||
                update.UpdateType == RpUpdateType.AllSelections)
            {
                base.OnSourceTableUpdate(update);
            }
        }
    }
}
