/*
 * Stores a StatOptions value and sets it on each project passed to Execute, which returns 0
 * whatever the call does.
 */
using Prirebex.Model.Interface;
using Solrotec.ReservePro.ObjectModel;

internal class ForwardSetStatOptions : ProjectForwardBase
{
	public ForwardSetStatOptions(StatOptions options)
	{
		this.m_options = options;
	}

	public override int Execute(Project project)
	{
		project.SetStatOptions(this.m_options);
		return 0;
	}

	private StatOptions m_options;
}
