/*
 * Stores every argument for a new exhibit when constructed, so the same definition can later be
 * applied to any given project; Execute passes the stored values unchanged to that project's
 * AddNewExhibit and returns the catalog item that call produces.
 */
using System.Collections.Generic;
using Prirebex.Model.Interface;
using Solrotec.ReservePro.ObjectModel;
using Belnevan.Client.Common;

internal class ForwardAddNewExhibitToProjects : ForwardAddTable
{
	public ForwardAddNewExhibitToProjects(int id, string name, string shortName, DisplayType dispType, short decimals, bool hasSdf, IList<FormulaToken> formula, ExhibitType exhibitType)
	{
		this.m_id = id;
		this.m_name = name;
		this.m_shortName = shortName;
		this.m_dispType = dispType;
		this.m_decimals = decimals;
		this.m_hasSdf = hasSdf;
		// The formula list is held by reference, so changes the caller makes to it before Execute
		// runs are seen here.
		this.m_formula = formula;
		this.m_exhibitType = exhibitType;
	}

	public override CatalogItem Execute(Project project)
	{
		return project.AddNewExhibit(this.m_id, this.m_name, this.m_shortName, this.m_dispType, this.m_decimals, this.m_hasSdf, this.m_formula, this.m_exhibitType);
	}

	private int m_id;

	private string m_name;

	private string m_shortName;

	private DisplayType m_dispType;

	private short m_decimals;

	private bool m_hasSdf;

	private IList<FormulaToken> m_formula;

	private ExhibitType m_exhibitType;
}
