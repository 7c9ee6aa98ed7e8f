/*
 * Wraps one column of a box-whisker series as a chart cell with five statistics: high, low, open,
 * close and median. The constructor copies all five from the supplied item, and SetValue
 * overwrites them the same way. GetValue does not read these fields; it asks the adapter for the
 * live item, or returns the NaN item when the adapter reports the cell state as Null. IsNaN builds
 * on GetValue, and the label is the adapter's title for the column.
 */
using System.Diagnostics;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Data.Cells;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Entities;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Cells
{
    [DebuggerDisplay("IsNan={IsNaN}, IsExists={IsExists}, FormattedLabel={FormattedLabel}, Open={Open}, Close={Close}, High={High}, Low={Low}")]
    public sealed class BoxWhiskerCellData : DataCell<BoxWhiskerItem>, IBoxWhiskerCellData
    {
        private double _high;
        private double _low;
        private double _open;
        private double _close;
        private double _median;

        public BoxWhiskerCellData(IBoxWhiskerDataModelAdapter adapter, int row, int col, BoxWhiskerItem data)
            : base(adapter, row, col, col, col)
        {
            High = data.High;
            Low = data.Low;
            Open = data.Open;
            Close = data.Close;
            Median = data.Median;
        }

        public override string FormattedLabel => Adapter.GetTitle(Column);

        /// <summary>
        /// An absent cell counts as NaN because GetValue substitutes BoxWhiskerItem.NaN when the
        /// state is Null.
        /// </summary>
        public override bool IsNaN => ((BoxWhiskerItem)GetValue()).Equals(BoxWhiskerItem.NaN);

        public double High
        {
            get { return _high; }
            set { SetProperty(ref _high, value); }
        }

        public double Low
        {
            get { return _low; }
            set { SetProperty(ref _low, value); }
        }

        public double Open
        {
            get { return _open; }
            set { SetProperty(ref _open, value); }
        }

        public double Close
        {
            get { return _close; }
            set { SetProperty(ref _close, value); }
        }

        public double Median
        {
            get { return _median; }
            set { SetProperty(ref _median, value); }
        }

        public override object GetValue()
        {
            // The adapter is consulted on every call, so this result can differ from the five
            // properties if the adapter's data changes after they were copied.
            return Adapter.GetCellState(Row, Column) != CellState.Null ? Adapter.GetValue(Row, Column) : BoxWhiskerItem.NaN;
        }

        public override void SetValue(object val)
        {
            // Throws InvalidCastException when the argument is not a BoxWhiskerItem.
            var value = (BoxWhiskerItem) val;
            High = value.High;
            Low = value.Low;
            Open = value.Open;
            Close = value.Close;
            Median = value.Median;
        }
    }
}
