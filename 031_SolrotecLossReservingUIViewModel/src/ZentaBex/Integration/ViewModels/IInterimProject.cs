/*
 * Presents an interim project descriptor in a selectable list. Identity values are read-only,
 * while display names and the file name can be set.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels
{
	public interface IInterimProject
	{
		Models.InterimProjectFileDescriptor Descriptor { get; }
		bool IsSelected { get; set; }
		string WorkspaceName { get; set; }
		int WorkspaceId { get; }
		int? ProjectId { get; }
		string ProjectGuid { get; }
		string ProjectName { get; set; }
		string FileName { get; set; }
	}
}
