/*
 * Presents one row of a block in an exhibit model as a chart series, reading values and cell
 * states from the model by block type, row and column. Cell data is built in one of two ways. With
 * no mapped column, the row is walked along the development axis. With a mapped column, one value
 * is placed at the lowest and highest label positions of the provider. SetIsDefault makes this row
 * the selected source for a development column by writing references into the model's Selected and
 * Interpolated blocks inside a BeginUpdate/EndUpdate pair. Changes to the recent-rows setting and
 * some kinds of table update force the cells to be rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Cells;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters
{
    [DebuggerDisplay("ChartDataType={ChartDataType}; IsVisible={IsVisible}; MappedToColumn={MappedToColumn}; Name={Name}")]
    public class ExhibitDataModelAdapter : SingleValueDataAdapterBase<IExhibitModel>, IExhibitDataModelAdapter, ISupportsFirstZero
    {
        private readonly ExhibitBlockType? _exhibitBlockType;
        private readonly int _rowIndex;
        private readonly int _hashCode;

        protected int? _mappedToColumn;
        private bool _zeroFirst;
        private bool _suppressStatistics;

        public ExhibitDataModelAdapter(ISeriesProvider provider, ExhibitBlockType? exhibitBlockType, int rowIndex, int? mappedToColumn)
            : base(provider)
        {
            _exhibitBlockType = exhibitBlockType;
            _rowIndex = rowIndex;
            _mappedToColumn = mappedToColumn;
            // The hash is computed once from the provider text, the row index and the mapped
            // column, where a null column counts as 0.
            _hashCode = (provider.ToString() + rowIndex + _mappedToColumn.GetValueOrDefault()).GetHashCode();
            // The subscription is kept in Anchors and rebuilds the cells whenever the number of
            // recent rows to chart changes.
            Anchors.Add(DisplaySettings.WhenPropertyChanged(
                x => x.NumChartRecentRows,
                x =>
                {
                    ForceDataUpdate();
                }));
        }

        public virtual ExhibitBlockType? BlockType => _exhibitBlockType;

        public int RowIndex => _rowIndex;

        /// <summary>
        /// A null mapped column counts as 0, so an unmapped series passes the column test. With 10
        /// development periods, column 10 passes and column 11 fails.
        /// </summary>
        public virtual bool CanSetDefaults => BlockType.HasValue && SourceModel.SourceSegment == null && _mappedToColumn.GetValueOrDefault() <= SourceModel.DevelopmentAxis.Count;

        /// <summary>
        /// This is true only for a column-mapped series that has values and whose row is the
        /// selected reference for that column.
        /// </summary>
        public virtual bool AllCellsSelected => Values.Any() && MappedToColumn.HasValue && CheckIsDefault(MappedToColumn.Value);

        public override int? MappedToColumn
        {
            get { return _mappedToColumn; }
            set
            {
                if (_mappedToColumn != value)
                {
                    _mappedToColumn = value;
                    // The cells are refilled before the notifications, so anyone reacting to
                    // MappedToColumn or Name already sees the new cells.
                    RefillValuesByCells();
                    OnPropertyChanged(() => MappedToColumn);
                    OnPropertyChanged(() => Name);
                }
            }
        }

        public override string ChartDataType
        {
            get
            {
                switch (BlockType)
                {
                    case ExhibitBlockType.Historical:
                        return "ExhibitTriangleData";
                    case ExhibitBlockType.Statistic:
                        return "ExhibitStatistics";
                    case ExhibitBlockType.HistoricalTable:
                        return "ExhibitHistorical";
                    case ExhibitBlockType.External:
                        return "ExhibitExternal";
                    case ExhibitBlockType.TailFactors:
                        return "ExhibitTailFactor";
                    case ExhibitBlockType.Selected:
                        return "ExhibitSelected";
                    default:
                        // Other block types give the class name followed by the enum name. A null
                        // block type adds nothing after the class name.
                        return "ExhibitDataModelAdapter" + BlockType;
                }
            }
        }

        public override string NumberFormat => SourceModel?.NumberFormat ?? "N";

        public override string Name => IsExcluded ? string.Empty : GetTitle(RowIndex);

        public bool SuppressStatistics
        {
            get => _suppressStatistics;
            set
            {
                if (_suppressStatistics != value)
                {
                    // The base exclusion flag is set as well, and the IsExcluded override below
                    // also ORs in this flag, so suppression hides the series either way.
                    IsExcluded = value;
                    _suppressStatistics = value;
                    OnPropertyChanged(() => IsExcluded);
                    OnPropertyChanged(() => IsVisible);
                }
            }
        }

        public override bool IsExcluded => (base.IsExcluded || SuppressStatistics);

        public bool ZeroFirst
        {
            get { return _zeroFirst; }
            set
            {
                this.SetProperty(ref _zeroFirst, value);

                // The data is rebuilt even when the value did not change. SetZeroFirstUnchecked
                // sets the flag without rebuilding.
                ForceDataUpdate();
            }
        }

        public override string GetFormattedLabel(int index)
        {
            // A column-mapped series runs along the exposure axis. Index 0 shows the prior label
            // when the axis has an all-prior item, indexes past the axis show a placeholder, and
            // the rest show the period end date. A row series uses the development labels.
            if (MappedToColumn.HasValue)
            {
                var exposure = SourceModel.ExposureAxis;
                if (index == 0 && exposure.HasAllPrior)
                    return ("Prior");
                if (index >= exposure.Count)
                    return ("<invalid>");
                return exposure.GetPeriodEnd(index).ToString(DisplaySettings.DateFormat);
            }
            return SourceModel.DevelopmentAxis.GetLabel(index);
        }

        public override string GetTitle(int row)
        {
            // The row argument is ignored and RowIndex is used. A null block type throws here
            // through Value.
            return SourceModel.GetTitle(_exhibitBlockType.Value, RowIndex);
        }

        public bool CheckIsDefault(int column)
        {
            if (!CanSetDefaults)
                return false;
            // The cell is the default only when the Selected block's reference for this column
            // points to this block and this row.
            var reference = SourceModel.Selected?.GetReference(column);
            return reference != null && reference.Block == _exhibitBlockType && reference.Index == _rowIndex;
        }

        public virtual void SetIsDefault(int columnIndex, bool isDefault)
        {
            if (!CanSetDefaults)
                throw new InvalidOperationException(Resources.CannotUseSeriesForDefaults);
            if (CheckIsDefault(columnIndex) == isDefault)
            {
                // Listeners are still notified when nothing changes, so a checkbox bound to
                // AllCellsSelected can return to the model's state.
                OnPropertyChanged(() => AllCellsSelected);
                return;
            }
            // BeginUpdate and EndUpdate are both called only inside the non-null branch.
            if (SourceModel.Selected != null)
            {
                SourceModel.BeginUpdate();
                try
                {
                    // The current override is saved before the reference is changed and is written
                    // back after the change.
                    var value = SourceModel.Selected.GetOverride(columnIndex);
                    if (isDefault)
                    {
                        var reference = SourceModel.Selected.GetReference(columnIndex);
                        if (reference != null)
                        {
                            if (reference.Block == _exhibitBlockType && reference.Index == RowIndex)
                                return;
                        }
                        // The same new reference is stored in both the Selected and the
                        // Interpolated blocks, so the two stay pointed at this row.
                        reference = new ExhibitReference(_exhibitBlockType.GetValueOrDefault(), RowIndex, true);
                        SourceModel.Selected.SetReference(columnIndex, reference);
                        SourceModel.Interpolated.SetReference(columnIndex, reference);
                    }
                    else SourceModel.Selected.ClearReference(columnIndex);
                    // The cell is set to NaN first and then to the saved override, so the value
                    // passes through a different state before it is restored.
                    SourceModel.Selected.SetValue(columnIndex, double.NaN);
                    SourceModel.Selected.SetValue(columnIndex, value);
                }
                finally
                {
                    SourceModel.EndUpdate();
                }
            }
            OnPropertyChanged(() => AllCellsSelected);
        }

        public override double GetValue(int row, int col)
        {
            DoubleValue value = SourceModel.GetValue(_exhibitBlockType.Value, row, col);
            // Null cells and infinite values both come back as NaN, which the cell builders treat
            // as a missing point.
            if (GetCellState(row, col) != CellState.Null && !double.IsInfinity(value))
                return value.Value;
            return double.NaN;
        }

        public override CellState GetCellState(int row, int col)
        {
            if (!_exhibitBlockType.HasValue)
                return CellState.Null;
            return SourceModel.GetCellState(_exhibitBlockType.Value, row, col);
        }

        public override void SetValue(int row, int col, double value)
        {
            var current = GetValue(row, col);
            // The model is written only when the value really changes. NaN over NaN gives equal
            // IsNaN results and a NaN difference that is not greater than Epsilon, so nothing is
            // written.
            if (double.IsNaN(current) != double.IsNaN(value) || Math.Abs(current - value) > double.Epsilon)
                SourceModel.SetValue(_exhibitBlockType.Value, row, col, value);
        }

        public override int GetHashCode()
        {
            return _hashCode;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ExhibitDataModelAdapter;
            // Equality needs the same runtime type, row, block, mapped column and an equal
            // provider, so a subclass never equals a base instance.
            return other != null && other.GetType() == GetType() && other._rowIndex == _rowIndex
                && other._exhibitBlockType == _exhibitBlockType && other._mappedToColumn == _mappedToColumn
                && object.Equals(other.SeriesProvider, SeriesProvider);
        }

        protected override bool SatisfiesNumChartRecentRows()
        {
            if (_mappedToColumn.HasValue)
                return true;
            var exposureLength = ExposureLength;
            // With 10 exposure rows and 3 recent rows, only rows 7 to 9 qualify. A null setting
            // gives a threshold of 0, so every row qualifies.
            return RowIndex >= (exposureLength - (DisplaySettings?.NumChartRecentRows ?? exposureLength));
        }

        protected override IEnumerable<ICellData> GetCellsData()
        {
            var ret = new List<ICellData>();
            // A triangle exhibit shown as box-and-whiskers leaves out the last development column.
            var development = SourceModel.ExhibitType == ExhibitType.Triangle && SeriesProvider.DataSourceType == DataSourceType.BoxWhiskers ? 1 : 0;
            if (!_exhibitBlockType.HasValue)
                return ret;
            // A missing block type, an empty block or a row past the end of the block all give an
            // empty list.
            var length = SourceModel.GetBlockLength(_exhibitBlockType.Value);
            if (length == 0)
                return ret;
            if (RowIndex >= length)
                return ret;

            if (MappedToColumn.HasValue)
                GetCellsDataForColumns(ret);
            else
                GetCellsDataForRows(development, ret);
            // The zero stub is placed at position 0 only when there are real cells, and the row
            // builder has already shifted their positions by one.
            if (ZeroFirst && ret.Count > 0)
                ret.Insert(0, new DataCellExhibitStub(this, 0.0, string.Empty, RowIndex, 0));
            return ret;
        }

        private void GetCellsDataForRows(int development, List<ICellData> list)
        {
            // The row is RowIndex here, because this path runs only without a mapped column. NaN
            // and excluded cells are skipped. With 5 development periods and the box-and-whiskers
            // cut, columns 0 to 3 are read.
            Enumerable
                .Select(Enumerable.Range(0, DevelopmentLength - development), index => new { Row = MappedToColumn ?? RowIndex, Col = index, Index = index })
                .Where(cell => !double.IsNaN(GetValue(cell.Row, cell.Col)))
                .Where(cell => !IsCellExcluded(cell.Row, cell.Col))
                .ForEach(cell => list.Add(new ExhibitCellData(this, cell.Row, cell.Col, cell.Index, cell.Index + (ZeroFirst ? 1 : 0))));
        }

        private bool IsCellExcluded(int row, int col)
        {
            // Exclusion flags are checked only for the Historical block, or when no block type is
            // set.
            return (!_exhibitBlockType.HasValue || _exhibitBlockType.Value == ExhibitBlockType.Historical) && SourceModel.GetExcluded(row, col);
        }

        private void GetCellsDataForColumns(List<ICellData> list)
        {
            // The cast throws unless the provider is an exhibit model series provider.
            var provider = (IExhibitModelSeriesProvider)SeriesProvider;
            int after = 0;
            int before = -1;
            // Both cells hold the same value and sit at the lowest and highest label positions, so
            // the value spans the label range. With no labels the positions are 0 and -1.
            if(provider.LabelsSource?.Count>0)
            {
                after = provider.LabelsSource.Min(ls => ls.Position);
                before = provider.LabelsSource.Max(ls => ls.Position);
            }
            list.Add(new ExhibitCellData(this, RowIndex, MappedToColumn.Value, after, after));
            list.Add(new ExhibitCellData(this, RowIndex, MappedToColumn.Value, before, before));
        }

        protected override void OnSourceTableUpdate(TableUpdate update)
        {
            // Only the listed update types refresh the series and AllCellsSelected. Every other
            // update is ignored.
            if (update.UpdateType == RpUpdateType.ChartSettingsChanged
                || update.UpdateType == RpUpdateType.DataChanged
                || update.UpdateType == RpUpdateType.AutoFitOperation
                || update.UpdateType == (RpUpdateType)0xFF02
                || update.UpdateType == (RpUpdateType)0x1003
                || update.UpdateType == RpUpdateType.BestFitMethodChanged
                )
            {
                base.OnSourceTableUpdate(update);
                OnPropertyChanged(() => AllCellsSelected);
            }
        }

        /// <summary>
        /// The Historical block is measured by the exposure axis, and any other block by its own
        /// length.
        /// </summary>
        protected int ExposureLength => (_exhibitBlockType.GetValueOrDefault() == ExhibitBlockType.Historical) ? SourceModel.ExposureAxis.Count : SourceModel.GetBlockLength(_exhibitBlockType.Value);

        protected int DevelopmentLength => SourceModel.DevelopmentAxis.Count;

        void ISupportsFirstZero.SetZeroFirstUnchecked(bool value)
        {
            this.SetProperty(ref _zeroFirst, value);
        }
    }
}
