/*
 * Runs one operation against every open project. Do calls the subclass's Execute once per project
 * in XEngine.m_projects, in enumeration order, and returns the first project's result.
 */
using System;
using Prirebex.Model;
using Solrotec.ReservePro.ObjectModel;
using Belnevan.Client.Common;

abstract class ProjectOperation
{
    public abstract CatalogItem Execute(Project project);

    public CatalogItem Do()
    {
        // With no projects there is nothing to run, so Do returns null without calling Execute.
        Int32 projectsCount = Solrotec.ReservePro.Services.XEngine.m_projects.Count;
        if (projectsCount == 0)
        {
            return null;
        }
        CatalogItem[] values = new CatalogItem[projectsCount];
        Int32 i = 0;
        foreach (Project project in Solrotec.ReservePro.Services.XEngine.m_projects)
        {
            values[i] = this.Execute(project);
            i++;
        }
        return values[0];
    }

    /// <summary>
    /// By default, results are consistent only when all of them are the same object reference. An
    /// empty array counts as consistent.
    /// </summary>
    protected virtual Boolean RESULTS_ARE_CONSISTENT(CatalogItem[] values)
    {
        for (Int32 x = 0; x < values.Length; ++x)
        {
            if (!Object.ReferenceEquals(values[0], values[x]))
            {
                return false;
            }
        }
        return true;
    }
}
