/*
 * Runs a subclass's Execute on each project in XEngine.m_projects, storing the integer results in
 * project order, and offers a check that all values in an array are equal.
 */
using System.Runtime.InteropServices;
using Prirebex.Model.Interface;
using Solrotec.ReservePro.ObjectModel;
using Solrotec.ReservePro.Services;
using Belnevan.Client.Common;

internal abstract class ProjectForwardBase
{
	public abstract int Execute(Project project);

	public int RunForAllProjects()
	{
		int count = XEngine.m_projects.Count;
		if (count == 0)
		{
			// With no projects, Execute is never called and 0 is returned.
			return 0;
		}
		int[] results = new int[count];
		int index = 0;
		foreach (Project project in XEngine.m_projects)
		{
			results[index++] = this.Execute(project);
		}
		// Only the first project's result is returned, so results {3, 5} give 3.
		return results[0];
	}

	/// <summary>
	/// The result is marshalled as a one-byte boolean.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	protected virtual bool RESULTS_ARE_CONSISTENT(int[] values)
	{
		int count = values.Length;
		if (0 < count)
		{
			int first = values[0];
			for (int index = 0; index < count; index++)
			{
				if (first != values[index])
				{
					return false;
				}
			}
		}
		// An empty array counts as consistent.
		return true;
	}
}
