/*
 * Resets the prior SDFs of a project's exhibits; Execute returns 0 in every case.
 */
using Solrotec.ReservePro.ObjectModel;

internal class ForwardResetExhibitPriorSdfs : ProjectForwardBase
{
	public override int Execute(Project project)
	{
		project.ResetExhibitsPriorSdfs();
		return 0;
	}
}
