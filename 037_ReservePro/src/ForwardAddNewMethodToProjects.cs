/*
 * Holds one method definition and, when run against a project, adds it there through AddNewMethod,
 * returning the resulting catalog item.
 */
using Solrotec.ReservePro.ObjectModel;
using Belnevan.Client.Common;

internal class ForwardAddNewMethodToProjects : ForwardAddTable
{
	public ForwardAddNewMethodToProjects(MethodDefinition md)
	{
		this.m_md = md;
	}

	public override CatalogItem Execute(Project project)
	{
		return project.AddNewMethod(this.m_md);
	}

	private MethodDefinition m_md;
}
