/*
 * Adapts one series of a method model to the chart's single-value adapter interface, addressed by
 * a column index that also serves as its row index and its identity. Indexes below the column
 * count map to the model's columns. The next three map to the auto-selector's auto-selected,
 * override and target series. Any higher index yields no series, so values read as NaN, state
 * reads as Unknown and writes are ignored. Exposed cells span the recent rows from the first to
 * the last non-NaN value, and data is refreshed when the auto-selector updates or the recent-row
 * setting changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.MethodModel
{
    public class MethodModelAdapter : SingleValueDataAdapterBase<IMethodModel>, IMethodModelAdapter
    {
        #region Fields

        private readonly int _columnIndex;

        #endregion

        #region Constructors

        public MethodModelAdapter(IMethodModelSeriesProvider provider, int columnIndex)
            : base(provider)
        {
            _columnIndex = columnIndex;

            // The subscription is made only when the model has an auto-selector; its handle goes
            // to Anchors.
            if (SourceModel.AutoSelector != null)
                Anchors.Add(SourceModel.AutoSelector.Updated.Subscribe(OnSourceTableUpdate));

            // Changing the number of recent rows changes which cells GetCellsData returns, so the
            // data is rebuilt.
            Anchors.Add(DisplaySettings.WhenPropertyChanged(x => x.NumChartRecentRows, _ => ForceDataUpdate()));
        }

        #endregion

        #region Properties

        public override string ChartDataType => "Method";

        public override string NumberFormat => GetSeriesSubmodel()?.NumberFormat ?? string.Empty;

        public int RowIndex => _columnIndex;

        public bool IsUltimate => SourceModel.UltimateColumnIndex == RowIndex;

        public bool IsSummaryReport => SourceModel.IsSummaryReport;

        #endregion

        public override string Name
        {
            get
            {
                var submodel = GetSeriesSubmodel();
                return submodel == null ? "Column " + _columnIndex : LabelsNames.Simplify(submodel.Title);
            }
        }

        public override string GetFormattedLabel(int index)
        {
            // Points for which the helper reports all prior are labelled Prior before any axis
            // lookup.
            if (Helper.HasAllPrior(this, index))
                return "Prior";

            if (index < SourceModel.Axis.Count)
            {
                var label = SourceModel.Axis.GetLabel(index);

                DateTime labelDate;
                // Axis labels that parse as dates are reformatted with the display date format;
                // other labels are shown as they are.
                return DateTime.TryParse(label, out labelDate) ? labelDate.ToString(DisplaySettings.DateFormat) : label;
            }

            return "outofrange";
        }

        public override string GetTitle(int row)
        {
            return string.Empty;
        }

        #region Methods

        #region Overrides of DataAdapter<double>

        public override void SetValue(int row, int col, double value)
        {
            GetSeriesSubmodel()?.SetValue(row, value);
        }

        public override double GetValue(int row, int col)
        {
            return GetSeriesSubmodel()?.GetValue(row) ?? double.NaN;
        }

        public override CellState GetCellState(int row, int col)
        {
            return GetSeriesSubmodel()?.GetCellState(row) ?? CellState.Unknown;
        }

        public override int GetHashCode()
        {
            return _columnIndex.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Equality matches the hash code: two adapters are equal when they share a column
            // index, whatever their provider.
            return _columnIndex == (obj as MethodModelAdapter)?._columnIndex;
        }

        #endregion

        #region Overrides of SingleValueDataAdapterBase<IMethodModel>

        protected override IEnumerable<ICellData> GetCellsData()
        {
            var model = GetSeriesSubmodel();
            if (model == null)
                return Enumerable.Empty<ICellData>();

            // Without a recent-row limit every point is kept; for example, with 10 points and a
            // limit of 3, only indexes 7 to 9 remain.
            var recentRows = DisplaySettings.NumChartRecentRows ?? model.GetCount();
            var actualCells =
                model
                    .GetValues()
                    .Select((val, index) => new { val, index })
                    .Where(x => x.index >= model.GetCount() - recentRows)
                    .ToList();

            // Leading NaN points are dropped; if every kept point is NaN, no cells are returned.
            var firstIndex =
                actualCells.FirstOrDefault(a => !double.IsNaN(a.val))?.index ?? -1;
            var lastIndex =
                actualCells.LastOrDefault(a => !double.IsNaN(a.val))?.index ?? actualCells.Count - 1;

            // For example, kept values NaN, 2, NaN, 5, NaN at indexes 5 to 9 give cells for
            // indexes 6 to 8, and the inner NaN is kept.
            return firstIndex == -1
                ? new List<MethodModelCellData>()
                : Enumerable.Range(firstIndex, lastIndex - firstIndex + 1).Select(index => new MethodModelCellData(this, index, _columnIndex, index));
        }

        #endregion

        private ISeriesModel GetSeriesSubmodel()
        {
            ISeriesModel model;
            if (_columnIndex < SourceModel.Columns.Count)
            {
                model = SourceModel.Columns[_columnIndex];
            }
            else
            {
                switch (_columnIndex - SourceModel.Columns.Count)
                {
                    case 0:
                        model = SourceModel.AutoSelector.AutoSelected;
                        break;
                    case 1:
                        model = SourceModel.AutoSelector.Override;
                        break;
                    case 2:
                        model = SourceModel.AutoSelector.Target;
                        break;
                    default:
                        return null;
                }
            }

            return model;
        }

        #endregion
    }
}
