/*
 * Applies a stored method definition to an existing method in a project through UpdateMethod and
 * always returns 0.
 */
using Solrotec.ReservePro.ObjectModel;
using Belnevan.Client.Common;

internal class ForwardUpdateMethodToProjects : ProjectForwardBase
{
	public ForwardUpdateMethodToProjects(MethodDefinition md)
	{
		this.m_md = md;
	}

	public override int Execute(Project project)
	{
		project.UpdateMethod(this.m_md);
		return 0;
	}

	private MethodDefinition m_md;
}
