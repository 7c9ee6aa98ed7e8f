/*
 * Chooses whether an export to Excel keeps its formatting.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Export
{
	public enum ExportToExcelFormattingOption
	{
		WithFormatting,
		WithoutFormatting
	}
}
