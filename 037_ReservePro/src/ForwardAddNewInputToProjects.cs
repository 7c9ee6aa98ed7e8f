/*
 * Captures every argument for adding a new input when it is constructed, then replays them
 * unchanged against whichever project Execute receives. One instance can therefore add the same
 * input to several projects in turn. ForwardAddTable's Id comparison judges whether those
 * per-project results agree.
 */
using Prirebex.Model.Interface;
using Solrotec.ReservePro.ObjectModel;
using Belnevan.Client.Common;
using System;
using System.Collections.Generic;

class ForwardAddNewInputToProjects : ForwardAddTable
{
    public ForwardAddNewInputToProjects(Int32 id, String name, String shortName, ValueShape shape, DisplayType dispType, Int16 decimals, IList<FormulaToken> formula, Boolean isResizable)
    {
        this.m_id = id;
        this.m_name = name;
        this.m_shortName = shortName;
        this.m_shape = shape;
        this.m_dispType = dispType;
        this.m_decimals = decimals;
        this.m_formula = formula;
        this.m_isResizable = isResizable;
    }

    private Int32 m_id;
    private String m_name;
    private String m_shortName;
    private ValueShape m_shape;
    private DisplayType m_dispType;
    private Int16 m_decimals;
    private IList<FormulaToken> m_formula;
    private Boolean m_isResizable;

    public override CatalogItem Execute(Project project)
    {
        // Whatever the project's AddNewInput returns is passed straight back, including null.
        return project.AddNewInput(this.m_id, this.m_name, this.m_shortName, this.m_shape, this.m_dispType, this.m_decimals, this.m_formula, this.m_isResizable);
    }
}
