/*
 * Base for commands that run one operation against each project in XEngine.m_projects and return a
 * single int result.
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
			return 0;
		}
		int[] array = new int[count];
		int num = 0;
		foreach (Project project in XEngine.m_projects)
		{
			array[num++] = this.Execute(project);
		}
		// Every result is collected, but only the first project's result is returned; for example,
		// results 5 and 7 give 5. With no projects, the method returns 0 early.
		return array[0];
	}

	[return: MarshalAs(UnmanagedType.U1)]
	protected virtual bool RESULTS_ARE_CONSISTENT(int[] values)
	{
		int num2 = values.Length;
		if (0 < num2)
		{
			int num3 = values[0];
			for (int num = 0; num < num2; num++)
			{
				if (num3 != values[num])
				{
					return false;
				}
			}
		}
		return true;
	}
}
