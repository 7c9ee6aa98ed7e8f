/*
 * A placeholder cell over a double adapter; it shows an empty label and always returns zero as its
 * value, whatever row, column or indexes it was built with.
 */
using Solrotec.LossReserving.UI.Graphs.Data.Cells;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.InputModel.Adapters
{
    public class DataCellStub : DataCell<double>
    {
        public DataCellStub(IDataAdapter<double> adapter, int row, int col, int axisIndex, int sourceDataIndex, bool forceInclude = false)
            : base(adapter, row, col, axisIndex, sourceDataIndex, forceInclude)
        {

        }

        public override string FormattedLabel => string.Empty;

        public override object GetValue()
        {
            return 0d;
        }
    }
}
