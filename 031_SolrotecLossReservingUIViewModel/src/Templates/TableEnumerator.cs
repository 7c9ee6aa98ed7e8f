using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model.Interface;
using JetBrains.Annotations;
using Solrotec.ReservePro.Services;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.Common.Formula;
using static Prirebex.Model.DataObjectType;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    /// <summary>
    /// Walks table dependencies through formula references. An instance holds its seen-set, so it
    /// is meant for one enumeration pass.
    /// </summary>
    internal class TableEnumerator
    {
        // The catalogue types whose items hold a table formula (inputs, exhibits) or column
        // formulas (methods, summary reports).
        private const Prirebex.Model.DataObjectType ActuarialTable = Input;
        private const Prirebex.Model.DataObjectType ExpertAssumption = Exhibit;
        private const Prirebex.Model.DataObjectType ProjectionMethod = Method;
        private const Prirebex.Model.DataObjectType ExposureMethod = SummaryReport;

        private readonly IObjectDefinitionManager _defMgr;
        /// <summary>
        /// Tables are de-duplicated by similarity rather than by reference, so equal catalog
        /// entries from different lookups count as one.
        /// </summary>
        private readonly HashSet<CatalogItem> _seenBefore =
            new HashSet<CatalogItem>(new CatalogItemSimilarityComparer());
        private Func<CatalogItem, bool> Filter { get; set; }
        public bool IncludeSystemTables { get; set; }

        public TableEnumerator(IObjectDefinitionManager defMgr)
        {
            _defMgr = defMgr;
            // By default every dependency is visited once, whether system or user-defined.
            Filter = NotSeenBefore;
        }

        public IEnumerable<CatalogItem> GetSources(CatalogItem ci)
        {
            return GetSources(GetFormulaTokens(ci));
        }

        /// <summary>
        /// Returns an enumeration of tokens on which this item relies: 
        /// table formulas for tables and column formulas for methods
        /// </summary>
        /// <param name="ci">The CatalogItem representing a table or method</param>
        /// <returns>
        /// All tokens in the table or method definition--for a table, this is just the 
        /// table formula. For a method, this is all reference tokens in all the columns, which
        /// would be used to populate the method results.
        /// </returns>
        private IEnumerable<FormulaToken> GetFormulaTokens(CatalogItem ci)
        {
            switch (ci.DataObjectType)
            {
                case ActuarialTable:
                case ExpertAssumption:
                    return _defMgr.GetTableDefinition(ci.Id).Formula;

                case ProjectionMethod:
                case ExposureMethod:
                    return GetMethodSources(_defMgr.GetMethodDefinition(ci.Id));

                default:
                    return Enumerable.Empty<FormulaToken>();
            }
        }

        /// <summary>
        /// Given a method definition, return all non-op reference tokens from all columns
        /// </summary>
        /// <param name="md">A method definition containing columns with formulas with tokens</param>
        /// <returns>An enumeration of the tokens in all method columns containing references</returns>
        private IEnumerable<FormulaToken> GetMethodSources(MethodDefinition md)
        {
            return md.Columns
                .SelectMany(c => c.Formula)
                .Where(ReferenceFilter);
        }

        /// <summary>
        /// Checks token to see whether it represents a reference to another table
        /// </summary>
        /// <param name="ft">A FormulaToken which may or may not be a reference</param>
        /// <returns>True when the token is a reference and not an operator</returns>
        private static bool ReferenceFilter(FormulaToken ft)
        {
            if (!ft.RefId.HasValue) return false;
            return ft.Category != DataObjectCategory.Operator;
        }

        /// <summary>
        /// Given a collection of formula tokens, find all referenced tables
        /// </summary>
        /// <param name="formula">An enumeration of tokens e.g. from a formula</param>
        /// <returns>An enumeration of catalog entries referenced by the tokens</returns>
        /// <remarks>
        /// Looks up enclosing table of the referenced methods or columns
        /// to get the catalog entries for the tables
        /// </remarks>
        public IEnumerable<CatalogItem> GetSources(IEnumerable<FormulaToken> formula)
        {
            // A null formula is treated as empty. Each referenced column or method is mapped up to
            // its table, so the result can repeat a table.
            return (formula ?? Enumerable.Empty<FormulaToken>())
                .Where(t => t.RefId.HasValue)
                .Select(t => _defMgr.GetParentTable(_defMgr.GetCatalogEntry(t.RefId.Value)));
        }

        /// <summary>
        /// Yields the item itself first, then recurses depth-first. Filter also records visits, so
        /// a cycle stops once a table has been seen.
        /// </summary>
        public IEnumerable<CatalogItem> GetSourcesRecursive(CatalogItem ci)
        {
            return new[] { ci }.Concat(GetSources(ci).Where(Filter).SelectMany(GetSourcesRecursive));
        }

        /// <summary>
        /// Has a side effect: it returns true only on the first call for a given item, because
        /// HashSet.Add reports whether the item was new.
        /// </summary>
        public bool NotSeenBefore(CatalogItem ci)
        {
            return _seenBefore.Add(ci);
        }

        public bool CustomOnlyFilter(CatalogItem ci)
        {
            return ci.IsUserDefined || IncludeSystemTables;
        }

        public IEnumerable<CatalogItem> GetAllTables()
        {
            return _defMgr.GetCatalogRoot().TraverseLeafs()
                .Where(CustomOnlyFilter);
        }

        /// <summary>
        /// Find catalog entries matching the filter and all dependencies of 
        /// the resulting tables
        /// </summary>
        /// <param name="filter">Choose catalog entries you wish to include</param>
        /// <returns>
        /// An enumeration that starts with the filtered set and contains all 
        /// tables on which they rely to populate
        /// </returns>
        /// <remarks>
        /// Always returns the full set of selected tables, but only returns 
        /// dependent tables once
        /// </remarks>
        public IEnumerable<CatalogItem> GetFilteredTables(Func<CatalogItem, bool> filter)
        {
            // ToList fixes the selection before the lazy expansion begins.
            var selected = _defMgr.GetCatalogRoot().TraverseLeafs()
                .Where(filter)
                .ToList();
            return ExpandDependencies(selected);
        }

        public IEnumerable<CatalogItem> ExpandDependencies(IEnumerable<CatalogItem> tables)
        {
            if (!IncludeSystemTables)
            {
                // ci.IsUserDefined runs first, so system tables are skipped without being marked
                // as seen. Filter is reassigned on the instance and stays in effect for later
                // calls.
                Filter = FilterExtensions.And<CatalogItem>(ci => ci.IsUserDefined, NotSeenBefore);
            }
            // The starting tables themselves bypass Filter, so they are always returned even when
            // they are system tables or repeated. Only their dependencies are de-duplicated.
            return tables.SelectMany(GetSourcesRecursive);
        }
    }

    /// <summary>
    /// Each call builds a fresh enumerator, so seen-state is never shared between calls.
    /// </summary>
    public static class TableEnumeratorExt
    {
        [Pure]
        public static IEnumerable<CatalogItem> GetAllTables(this IObjectDefinitionManager odm)
        {
            return new TableEnumerator(odm).GetAllTables();
        }

        [Pure]
        public static IEnumerable<CatalogItem> ExpandDependencies(this IObjectDefinitionManager odm, IEnumerable<CatalogItem> tables)
        {
            return new TableEnumerator(odm).ExpandDependencies(tables);
        }
    }
}
