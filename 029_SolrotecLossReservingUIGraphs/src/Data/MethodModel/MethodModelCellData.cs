/*
 * A double cell for a method-model series; it uses one index as both its axis and source index and
 * counts as NaN when its value is NaN.
 */
using Solrotec.LossReserving.UI.Graphs.Data.Cells;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.MethodModel
{
    public class MethodModelCellData : DataCell<double>
    {
        public MethodModelCellData(IDataAdapter<double> adapter, int row, int col, int index)
            : base(adapter, row, col, index, index, false)
        {
        }

        public override bool IsNaN => double.IsNaN(Value);
    }
}
