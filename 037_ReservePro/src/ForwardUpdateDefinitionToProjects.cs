/*
 * Records a revised definition (id, both names, display type, decimals flag and formula tokens)
 * and replays it on a project through UpdateDefinition; Execute returns 0, so callers get no
 * status for each project.
 */
using System.Collections.Generic;
using Prirebex.Model.Interface;
using Solrotec.ReservePro.ObjectModel;

internal class ForwardUpdateDefinitionToProjects : ProjectForwardBase
{
	public ForwardUpdateDefinitionToProjects(int id, string name, string shortName, DisplayType displayType, bool displayDecimals, IList<FormulaToken> formula)
	{
		this.m_id = id;
		this.m_name = name;
		this.m_shortName = shortName;
		this.m_displayType = displayType;
		// Unlike the exhibit commands, decimals here is a flag rather than a count.
		this.m_displayDecimals = displayDecimals;
		this.m_formula = formula;
	}

	public override int Execute(Project project)
	{
		project.UpdateDefinition(this.m_id, this.m_name, this.m_shortName, this.m_displayType, this.m_displayDecimals, this.m_formula);
		return 0;
	}

	private int m_id;

	private string m_name;

	private string m_shortName;

	private DisplayType m_displayType;

	private bool m_displayDecimals;

	private IList<FormulaToken> m_formula;
}
