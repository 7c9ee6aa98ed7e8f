/*
 * Turns one row of another exhibit adapter into a derived series by multiplying each development
 * factor by all later ones and reporting the reciprocal. GetCellsData reads the base row's
 * numbers, Convert builds the running products into _converted, and GetValue reads them back.
 * Titles, cell states, labels, formats, flags and defaults go straight to the base adapter. The
 * base adapter's property-change notices are re-raised from this adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Data.Cells;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Cells;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters
{
    public sealed class PostProcessedModelAdapter :
        SingleValueDataAdapterBase<IExhibitModel>, IExhibitDataModelAdapter
    {
        private readonly IExhibitDataModelAdapter _baseAdapter;
        /// <summary>
        /// Factors for the base row's non-NaN columns in column order; null until GetCellsData
        /// first gets past its early returns, then replaced on each such call.
        /// </summary>
        private Factor[] _converted;

        public PostProcessedModelAdapter(ISeriesProvider provider, IExhibitDataModelAdapter baseAdapter)
            : base(provider)
        {
            _baseAdapter = baseAdapter;
            _baseAdapter.PropertyChanged += OnBaseAdapterPropertyChanged;
            // Both cleanups go into Anchors: one detaches the handler, the other disposes the base
            // adapter when it implements IDisposable, so the wrapped adapter's disposal is tied to
            // this one's anchors.
            Anchors.Add(Disposable.Create(() => { _baseAdapter.PropertyChanged -= OnBaseAdapterPropertyChanged; }, null));
            Anchors.Add(Disposable.Create(() => (_baseAdapter as IDisposable)?.Dispose(), null));
        }

        /// <summary>
        /// The getter reports true whatever the base adapter's state, while the setter still passes
        /// the value down.
        /// </summary>
        public override bool IsEnabled
        {
            get
            {
                return true;
            }

            set { _baseAdapter.IsEnabled = value; }
        }

        public override bool IsVisible
        {
            get { return _baseAdapter.IsVisible; }

            set { _baseAdapter.IsVisible = value; }
        }

        public override string GetTitle(int row)
        {
            return _baseAdapter.GetTitle(row);
        }

        public override double GetValue(int row, int col)
        {
            // _converted is filled by GetCellsData, so values must be read after cells are built;
            // it holds the non-NaN factors only, so the column is looked up by its position, and a
            // column without a factor yields NaN.
            var index = Array.FindIndex(_converted, x => x.Position == col);
            if (index < 0)
                return double.NaN;
            return _converted[index].InverseCumulative;
        }

        public override CellState GetCellState(int row, int col)
        {
            return _baseAdapter.GetCellState(row, col);
        }

        public override string GetFormattedLabel(int index)
        {
            return _baseAdapter.GetFormattedLabel(index);
        }

        public override string ChartDataType => _baseAdapter.ChartDataType;

        public override string NumberFormat => _baseAdapter.NumberFormat;

        /// <summary>
        /// Values are derived from the base row, so writing is refused.
        /// </summary>
        public override void SetValue(int row, int col, double value)
        {
            throw new InvalidOperationException("Cannot set values for PostProcessedModelAdapter");
        }

        public ExhibitBlockType? BlockType => _baseAdapter.BlockType;

        public bool SuppressStatistics
        {
            get
            {
                return _baseAdapter.SuppressStatistics;
            }

            set
            {
                _baseAdapter.SuppressStatistics = value;
            }
        }

        public bool AllCellsSelected => _baseAdapter.AllCellsSelected;

        public int RowIndex => _baseAdapter.RowIndex;

        public override int? MappedToColumn
        {
            get { return _baseAdapter.MappedToColumn; }
            set { _baseAdapter.MappedToColumn = value; }
        }

        public override string Name => _baseAdapter.Name;

        public bool CanSetDefaults => _baseAdapter.CanSetDefaults;

        public bool CheckIsDefault(int column)
        {
            return _baseAdapter.CheckIsDefault(column);
        }

        public void SetIsDefault(int columnIndex, bool isDefault)
        {
            _baseAdapter.SetIsDefault(columnIndex, isDefault);
        }

        public bool ZeroFirst
        {
            get { return _baseAdapter.ZeroFirst; }

            set { _baseAdapter.ZeroFirst = value; }
        }

        void ISupportsFirstZero.SetZeroFirstUnchecked(bool value)
        {
            _baseAdapter.SetZeroFirstUnchecked(value);
        }

        protected override IEnumerable<ICellData> GetCellsData()
        {
            var results = new List<DataCell<double>>();

            var blockLength = SourceModel.GetBlockLength(_baseAdapter.BlockType.Value);
            // An empty block, or a base row index at or past the block's length, yields no cells
            // and leaves _converted as it was.
            if (blockLength == 0)
                return results;
            if (_baseAdapter.RowIndex >= blockLength)
                return results;
            // Keeps only columns where the base row has a number, paired with their column index;
            // a row NaN, 1.5, 1.2 gives (1, 1.5) and (2, 1.2).
            var data = Enumerable.Range(0, SourceModel.DevelopmentAxis.Count).Where(col => !double.IsNaN(_baseAdapter.GetValue(_baseAdapter.RowIndex, col)))
                                 .Select(col => new ValuePosition {Position = col, Value = _baseAdapter.GetValue(_baseAdapter.RowIndex, col)}).ToList();
            _converted = Convert(data);
            // Columns whose reciprocal is NaN or infinite, such as those with a near-zero factor,
            // are dropped. The fourth argument is RowIndex rather than the column when
            // MappedToColumn is set. The last argument is shifted by one under ZeroFirst.
            var items = _converted.Select(x => new {ex = x, col = x.Position}).Select(a => new {ex = a, v = GetValue(_baseAdapter.RowIndex, a.col)})
                                 .Where(a => !(double.IsNaN(a.v) || double.IsInfinity(a.v)))
                                 .Select(a => new ExhibitCellData(this, _baseAdapter.RowIndex, a.ex.col, MappedToColumn.HasValue ? RowIndex : a.ex.col, a.ex.col + (ZeroFirst ? 1 : 0)));

            results.AddRange(items);
            // The stub fills the slot freed by that shift; an empty result gets no stub.
            if (ZeroFirst && results.Count > 0)
                results.Insert(0, new DataCellExhibitStub(this, 0, string.Empty, 0, 0));

            return results;
        }

        /// <summary>
        /// Walks from the last column to the first, so each Cumulative is its own factor times all
        /// later ones: factors 1.5, 1.2, 1.1 give 1.98, 1.32, 1.1, read by GetValue as about 0.505,
        /// 0.758, 0.909. A value within 1E-7 of zero gets NaN and is left out of the product, so
        /// earlier columns multiply straight past it.
        /// </summary>
        private Factor[] Convert(IList<ValuePosition> data)
        {
            var result = new Factor[data.Count];
            var cumulative = 1.0;
            for (var i = data.Count - 1; i >= 0; --i)
            {
                var item = data[i];
                if (double.IsNaN(item.Value) || Math.Abs(item.Value) < 1E-7)
                {
                    result[i].Actual = double.NaN;
                    result[i].Cumulative = double.NaN;
                    result[i].Position = item.Position;
                }
                else
                {
                    cumulative *= item.Value;
                    result[i] = new Factor {Actual = item.Value, Cumulative = cumulative, Position = item.Position};
                }
            }
            return result;
        }

        /// <summary>
        /// Relays the base adapter's notice under the same property name.
        /// </summary>
        private void OnBaseAdapterPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            OnPropertyChanged(args.PropertyName);
        }

        private struct Factor
        {
            public double Actual;
            public double Cumulative;
            public int Position;

            public double InverseCumulative
            {
                get
                {
                    // A zero product reads as 1, NaN stays NaN, infinity reads as 0; otherwise the
                    // plain reciprocal.
                    if (Cumulative == 0)
                        return 1;
                    if (double.IsNaN(Cumulative))
                        return double.NaN;
                    if (double.IsInfinity(Cumulative))
                        return 0;
                    return 1/Cumulative;
                }
            }
        }

        private class ValuePosition
        {
            public double Value;
            public int Position;
        }
    }
}
