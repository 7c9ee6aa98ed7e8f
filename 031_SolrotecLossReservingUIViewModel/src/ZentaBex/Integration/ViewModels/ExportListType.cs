/*
 * Names the seven kinds of list that can be exported and saved.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels
{
	public enum ExportListType
	{
		ExportToExcel, 
		PrintToPdf, 
		CollectionLibrary, 
		ExtractTable,
		ExhibitOptions,
		ExhibitDefaults,
		DataDefaults
	}
}
