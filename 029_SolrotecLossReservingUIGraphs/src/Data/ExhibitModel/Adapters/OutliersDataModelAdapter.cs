/*
 * Finds outlier points for a scatter chart of an exhibit model: values in each development column
 * that fall outside Tukey fences. GetValues builds, for one column, a value array aligned with row
 * indices. GetCellsData uses that array to compute R6 quartiles over the most recent rows and
 * emits a cell for each row outside the fences. Row values are read directly from the model.
 * Exclusion flags are passed through to the model, and rows in a smoothing range cannot be
 * excluded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Data.Cells;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using MathNet.Numerics.Statistics;
using Syncfusion.Linq;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters
{
    public sealed class OutliersDataModelAdapter : ModelAdapterBase<IExhibitModel, Double>, ISupportsExclude
    {
        public OutliersDataModelAdapter(ISeriesProvider provider)
            : base(provider)
        {
            // The recent-row window decides which rows are tested, so outliers are recomputed when
            // it changes.
            Anchors.Add(DisplaySettings.WhenPropertyChanged(x => x.NumChartRecentRows, _ => ForceDataUpdate()));
        }

        public override String Name
        {
            get { return "Outliers"; }
        }

        public override String ChartDataType
        {
            get { return "ExhibitOutliers"; }
        }

        public override String NumberFormat
        {
            get
            {
                return SourceModel?.NumberFormat ?? "N";
            }
        }

        public override double GetValue(Int32 row, Int32 col)
        {
            return SourceModel.GetValue(row, col);
        }

        public override void SetValue(Int32 row, Int32 col, Double value)
        {
            throw new InvalidOperationException(Resources.ReadOnlyExceptionMessage);
        }

        public override ChartType[] AvailableChartTypes
        {
            get {  return new[] { ChartType.Scatter }; }
        }

        public override CellState GetCellState(Int32 row, Int32 col)
        {
            var val = GetValue(row, col);

            // Only NaN counts as empty here; zero values are reported as filled.
            return double.IsNaN(val) ? CellState.EmptyNA : CellState.Filled;
        }

        public override String GetFormattedLabel(Int32 index)
        {
            return SourceModel.DevelopmentAxis.GetLabel(index);
        }

        public override string GetTitle(int row)
        {
            return SourceModel.DevelopmentAxis.GetLabel(row);
        }

        public bool GetExcluded(int row, int column)
        {
            return SourceModel.GetExcluded(row, column);
        }

        public void SetExcluded(int row, int column, bool isexcluded)
        {
            SourceModel.SetExcluded(row, column, isexcluded);
        }

        protected override IEnumerable<ICellData> GetCellsData()
        {
            var retVal = new List<DataCell<Double>>();

            var count = SourceModel.DevelopmentAxis.Count;
            // Without a setting, every exposure row is in the window.
            var step = DisplaySettings?.NumChartRecentRows ?? SourceModel.ExposureAxis.Count;

            for (var i = 0; i < count; i++)
            {
                var values = GetValues(i);

                // Excluded rows are NaN placeholders in the array, so this filter keeps them out
                // of the quartiles.
                var recentValues = values.Last(step).Where(a => !double.IsNaN(a) && !a.AboutEqual(0)).ToArray();

                // We calculate percentile with custom formula
                var percentileFn = Statistics.QuantileCustomFunc(recentValues, QuantileDefinition.R6);

                var highPerc = percentileFn(0.75D);
                var lowPerc = percentileFn(0.25D);

                // We are using Tukey method which suggests that we should remove outliers.
                var maxSpread = (highPerc - lowPerc)*1.5D;
                var uFence = highPerc + maxSpread;
                var lFence = lowPerc - maxSpread;

                if (recentValues.Length > 2)
                {
                    var currentColumn = i;

                    var valuesCount = values.Length - 1;

                    // Scans from the last row backwards over at most step rows, matching the
                    // window used for the quartiles.
                    for (var j = 0; j < values.Length && j < step; j++)
                    {
                        // Valid as a row index because GetValues aligns array positions with rows.
                        var tmpRow = valuesCount - j;
                        var value = values[tmpRow];

                        if (double.IsNaN(value) || value.AboutEqual(0))
                            continue;

                        if (value < lFence || value > uFence)
                        {
                            // The cell's row is the outlier's row, and its column is the
                            // development index.
                            retVal.Add(new DataCell<Double>(this, tmpRow, currentColumn, currentColumn, currentColumn, false));
                        }
                    }
                }
            }

            return retVal;
        }

        private Double[] GetValues(Int32 index)
        {
            var step = SourceModel.ExposureAxis.Count;
            var dataColumnCount = step;

            // Rows from the first EmptyNA cell onward are dropped for this column.
            for (var i = 0; i < step; i++)
            {
                if (SourceModel.GetCellState(ExhibitBlockType.MainBlock, i, index) == CellState.EmptyNA)
                {
                    dataColumnCount = i;

                    break;
                }
            }

            var values = new List<Double>(dataColumnCount);

            // Search non-NaN ranges in a data-column
            for (var i = dataColumnCount - 1; i >= 0; i--)
            {
                var column = index;
                var row = i;

                // A NaN placeholder keeps later positions aligned with their rows.
                if (SourceModel.GetExcluded(row, column))
                {
                    values.Add(double.NaN);

                    continue;
                }

                var value = SourceModel.GetValue(row, column);

                // Once anything has been added, including an excluded placeholder, NaN and zero
                // values are kept as entries, so only the trailing run is trimmed.
                var numChecks = values.Count > 0;

                // Skipping happens only at the bottom end, so after reversal every kept value
                // stays at its row index: rows 0..4 with row 4 zero give an array of length 4.
                if (!numChecks && (double.IsNaN(value) || value.AboutEqual(0))) continue;

                values.Add(value);
            }

            values.Reverse();

            return values.ToArray();
        }

        public bool CanExclude(int row, int col)
        {
            // Cells in a smoothing range of the main block cannot be excluded.
            return !SourceModel.IsInASmoothingRange(ExhibitBlockType.MainBlock, row, col);
        }
    }
}
