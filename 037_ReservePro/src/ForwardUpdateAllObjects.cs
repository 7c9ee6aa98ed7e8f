/*
 * Asks a project to update all of its objects; Execute returns 0 regardless of the outcome.
 */
using Solrotec.ReservePro.ObjectModel;

internal class ForwardUpdateAllObjects : ProjectForwardBase
{
	public override int Execute(Project project)
	{
		project.UpdateAllObjects();
		return 0;
	}
}
