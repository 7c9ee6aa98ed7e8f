using Prirebex.Model.Interface;
using Belnevan.Client.Common;
using System;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    #region ITableTemplate interface

    /// <summary>
    /// Represents an object that can generate matching tables from a template.
    /// </summary>
    public interface ITableTemplate
    {
        /// <summary>
        /// Ask if matches the specified table
        /// </summary>
        /// <param name="name">Table name</param>
        /// <param name="category">Catalog item reference</param>
        /// <returns>true if the table is matching the template, otherwise false</returns>
        bool IsMatching(String name, DataObjectCategory category);

        /// <summary>
        /// Create a realization
        /// </summary>
        /// <param name="instanceModifier">A string appended to local names to make then unique for the instance</param>
        /// <param name="idOffset">An integer added to local names that are numeric to make them unique for the instance</param>
        /// <param name="nameSpace">Controls name translation</param>
        Realization Realize(String instanceModifier, Int32 idOffset, INameSpace nameSpace);

        /// <summary>
        /// Get the template token for rendering the specified table
        /// </summary>
        /// <param name="category">IO Category of main table</param>
        /// <param name="mainTable">Table to be rendered</param>
        /// <returns>Template token</returns>
        FormulaToken GetToken(DataObjectCategory category, CatalogItem mainTable);
    }

    #endregion ITableTemplate interface
}
