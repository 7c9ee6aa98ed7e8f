/*
 * Turns a project view model into the objects sent to the remote service. BuildProjectDto wraps it
 * in a project DTO for a given organization and workspace. The Process methods flatten the view
 * model and its settings into string-keyed dictionaries. BuildSegmentTableDataDto produces table
 * data for one segment, given its id and name.
 */
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Helpers
{
	public interface IZentaBexIntegrationHelper
	{
		global::ZentaBex.DesktopIntegration.Dtos.ProjectDto BuildProjectDto(int organizationId, int workspaceId, ProjectViewModel projectViewModel);
		Dictionary<string, object> ProcessProjectViewModel(ProjectViewModel projectViewModel);
		Dictionary<string, object> ProcessProjectSettings(ProjectSettings settings);
		Dictionary<string, object> ProcessDisplaySettings(ProjectDisplayFormatSettings displaySettings);
		Dictionary<string, object> ProcessDefaultModelSelections(Model.DefaultModelSelections defaultModelSelections);

		List<global::ZentaBex.DesktopIntegration.Dtos.TableDataDto> BuildSegmentTableDataDto(
				ProjectViewModel projectViewModel,
				int segmentId,
				string segmentName
			);
	}
}
