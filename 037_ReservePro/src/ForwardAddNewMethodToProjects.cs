using Solrotec.ReservePro.ObjectModel;
using Belnevan.Client.Common;

internal class ForwardAddNewMethodToProjects : ForwardAddTable
{
	public override CatalogItem Execute(Project project)
	{
		// The same MethodDefinition instance is passed to every project.
		return project.AddNewMethod(this.m_md);
	}

	private MethodDefinition m_md;
}
