/*
 * Summarises each development column of an exhibit model as one box-and-whisker item for a
 * read-only box-whisker chart. GetCellsData walks the development axis, asks GetValues for the
 * usable values of that column, and turns them into quartiles, Tukey whiskers and a median. Each
 * item is stored in a shared per-column cache, which GetValue and GetCellState then read, so those
 * return NaN until GetCellsData has run. A change to the number of recent rows, or to IsEnabled,
 * triggers a rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Data.Cells;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Cells;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Entities;
using MathNet.Numerics.Statistics;
using Syncfusion.Linq;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters
{
    public sealed class BoxWhiskerModelAdapter : ModelAdapterBase<IExhibitModel, BoxWhiskerItem>, IBoxWhiskerDataModelAdapter
    {
        /// <summary>
        /// One item per development column, in column order, rebuilt by GetCellsData; lookups
        /// ignore the row.
        /// </summary>
        private readonly List<BoxWhiskerItem> _boxWhiskerCache;

        public BoxWhiskerModelAdapter(ISeriesProvider provider)
            : base(provider)
        {
            _boxWhiskerCache = new List<BoxWhiskerItem>();

            // The recent-row window changes which values GetValues returns, so every box must be
            // recomputed.
            Anchors.Add(DisplaySettings.WhenPropertyChanged(x => x.NumChartRecentRows, _ => ForceDataUpdate()));

            Anchors.Add(this.WhenPropertyChanged(x => x.IsEnabled, a => RefillValuesByCells()));
        }

        public override String ChartDataType
        {
            get { return "ExhibitBoxWhisker"; }
        }

        public override String NumberFormat
        {
            get { return SourceModel?.NumberFormat ?? "N"; }
        }

        public override String Name
        {
            get { return SourceModel.CatalogRef.Name; }
        }

        public override ChartType[] AvailableChartTypes
        {
            get {  return new[] { ChartType.BoxWhisker }; }
        }

        public override void SetValue(Int32 row, Int32 col, BoxWhiskerItem value)
        {
            throw new InvalidOperationException(Resources.ReadOnlyExceptionMessage);
        }

        public override BoxWhiskerItem GetValue(Int32 row, Int32 col)
        {
            // Single throws if a column appears twice, which GetCellsData prevents by clearing the
            // cache first; an unknown column yields BoxWhiskerItem.NaN.
            return _boxWhiskerCache.Where(a => a.Column == col).DefaultIfEmpty(BoxWhiskerItem.NaN).Single();
        }

        public override CellState GetCellState(Int32 row, Int32 col)
        {
            return GetValue(row, col).Equals(BoxWhiskerItem.NaN) ? CellState.EmptyNA : CellState.Filled;
        }

        public override String GetFormattedLabel(Int32 index)
        {
            return GetTitle(index);
        }

        public override String GetTitle(Int32 row)
        {
            // When mapped to a column, the label comes from the exposure axis and is converted to
            // a year; otherwise the model's column label is used.
            return MappedToColumn != null ? LabelsNames.GetYearByDateString(DisplaySettings, SourceModel.ExposureAxis.GetLabel(row)) : SourceModel.GetColumnLabel(row);
        }

        protected override IEnumerable<ICellData> GetCellsData()
        {
            var retVal = new List<BoxWhiskerCellData>();

            var count = SourceModel.DevelopmentAxis.Count;

            _boxWhiskerCache.Clear();

            for (var i = 0; i < count; i++)
            {
                var values = GetValues(i);

                BoxWhiskerItem item;

                // Quartiles and fences are only computed for three or more values.
                if (values.Length > 2)
                {
                    // We calculate percentile with custom formula
                    var percentileFn = Statistics.QuantileCustomFunc(values, QuantileDefinition.R6);

                    var highPerc = percentileFn(0.75D);
                    var lowPerc  = percentileFn(0.25D);

                    // We are using Tukey method which suggests that we should remove outliers.
                    var maxSpread = (highPerc - lowPerc) * 1.5D;
                    var uFence    = highPerc + maxSpread;
                    var lFence = lowPerc - maxSpread;

                    // Sentinels, so that the first value kept by the fence filter replaces them.
                    var maxNew = Double.MinValue;
                    var minNew = Double.MaxValue;

                    // Only take values what are in the lFence-uFence range
                    values.Where(v => v >= lFence && v <= uFence)
                          .ForEach(v =>
                              {
                                  if (v < minNew) minNew = v;
                                  if (v > maxNew) maxNew = v;
                              });

                    // Max and Min keep the whiskers from ending inside the box, and they also
                    // discard the sentinels if no value passed the filter.
                    item = new BoxWhiskerItem(i,
                                              Math.Max(maxNew, highPerc),
                                              Math.Min(minNew, lowPerc),
                                              lowPerc,
                                              highPerc,
                                              values.Median());
                }
                else if (values.Length != 0)
                {
                    // The exhibit has the same value or one of the values
                    item = new BoxWhiskerItem(i, values.Max(), values.Min(), values.Min(), values.Max(), values.Median());
                }
                else
                {
                    item = BoxWhiskerItem.NaN;
                }

                _boxWhiskerCache.Add(item);

                // All boxes share row 0, and the development index is the column.
                var cell = new BoxWhiskerCellData(this, 0, i, item);

                retVal.Add(cell);
            }

            return retVal;
        }

        private Double[] GetValues(Int32 index)
        {
            var step = SourceModel.ExposureAxis.Count;
            // Without a recent-row setting, every exposure row is eligible.
            var count = DisplaySettings.NumChartRecentRows ?? step;

            var indexList = new List<Int32>(count);

            // Search non-NaN ranges in a data-column
            for (var i = step - 1; i >= 0; i--)
            {
                if (SourceModel.GetCellState(ExhibitBlockType.MainBlock, i, index) == CellState.EmptyNA)
                    continue;

                var value = SourceModel.GetValue(i, index);
                if (Double.IsNaN(value) || value.AboutEqual(0)) continue;

                indexList.Add(i);
            }

            // Restores ascending row order, so that the recent rows are at the end.
            indexList.Reverse();

            // We should select only non-NaN values, and also last n numbers are active
            var values = indexList.Last(count).Where(x => !SourceModel.GetExcluded(x, index)).Select(x => SourceModel.GetValue(x, index)).ToArray();

            return values;
        }
    }
}
