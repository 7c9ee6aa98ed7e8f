/*
 * Kinds of structure change: None, appending or removing evaluations, exposures or prior rows, or
 * compressing.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	public enum StructureChangeType
	{
		None,
		AppendNewEval,
		RemoveLastEval,
		AppendOldestExp,
		RemoveOldestExp,
		AppendAllPriorRow,
		RemoveAllPriorRow,
		CompressRows,
		CompressCols
	}
}
