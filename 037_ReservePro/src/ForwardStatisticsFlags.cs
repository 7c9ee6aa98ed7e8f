/*
 * Carries the two flags named ExcludeAPInStat and AbbrevStat and hands both, in that order, to a
 * project's SetStatisticsFlags; Execute always returns 0.
 */
using Prirebex.Model.Interface;
using Solrotec.ReservePro.ObjectModel;

internal class ForwardStatisticsFlags : ProjectForwardBase
{
	public ForwardStatisticsFlags(bool excludeAPInStat, bool abbrevStat)
	{
		this.m_bExcludeAPInStat = excludeAPInStat;
		this.m_bAbbrevStat = abbrevStat;
	}

	public override int Execute(Project project)
	{
		project.SetStatisticsFlags(this.m_bExcludeAPInStat, this.m_bAbbrevStat);
		return 0;
	}

	private bool m_bExcludeAPInStat;

	private bool m_bAbbrevStat;
}
