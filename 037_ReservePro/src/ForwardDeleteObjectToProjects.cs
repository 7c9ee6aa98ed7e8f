/*
 * Deletes the object with the stored id from a given project and returns that project's
 * DeleteObject result.
 */
using Solrotec.ReservePro.ObjectModel;

internal class ForwardDeleteObjectToProjects : ProjectForwardBase
{
	public ForwardDeleteObjectToProjects(int id)
	{
		this.m_id = id;
	}

	public override int Execute(Project project)
	{
		return project.DeleteObject(this.m_id);
	}

	private int m_id;
}
