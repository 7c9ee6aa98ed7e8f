/*
 * A double-valued triangle cell that always reports itself as existing; every constructor argument
 * goes straight to DataCell.
 */
using Solrotec.LossReserving.UI.Graphs.Data.Cells;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Cells
{
	public class ExhibitTriangleDataCell : DataCell<double>
	{
		public ExhibitTriangleDataCell(IDataAdapter<double> adapter, int row, int col, int axisIndex, int sourceDataIndex, bool forceInclude=false)
			: base(adapter, row, col, axisIndex, sourceDataIndex,forceInclude)
		{
		}

		public override bool IsExists => true;
	}
}
