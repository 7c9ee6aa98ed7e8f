using System.Collections.Generic;
using Prirebex.Model.Interface;
using Solrotec.ReservePro.ObjectModel;

internal class ForwardUpdateDefinitionToProjects : ProjectForwardBase
{
	public override int Execute(Project project)
	{
		// The id selects the definition; decimals are a flag here rather than a count as they are
		// for exhibits.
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
