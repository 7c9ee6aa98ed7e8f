/*
 * Chooses whether an exported list is created new or overwritten.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels
{
	public enum ExportListAction
	{
		CreateNew, Overwrite
	}
}
