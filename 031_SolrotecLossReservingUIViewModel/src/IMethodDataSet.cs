/*
 * Bundles the outputs reached through BF, CC and CL: deterministic calculations, unpaid graph and
 * table, cash flow, CDR table, run-off, loss ratios and incrementals.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	public interface IMethodDataSet
	{
		DeterministicCalculations DeterministicTable { get; }

		IUnpaidGraphDataSet UnpaidGraph { get; }

		UnpaidTable UnpaidTable { get; }

		CashFlow CashFlow { get; }

		CDRTable CDRTable { get; }

		RunOff RunOff { get; }

		LossRatioTable LossRatioTable { get; }

		IncrementalsTriangle IncrementalsTriangle { get; }
	}
}
