/*
 * Shared base for templates that realize as methods: Create and Update both build a
 * MethodDefinition from the template's name, short name and column templates, then hand it to the
 * definition manager. Create turns any exception from building or storing into a Fatal detail.
 * Update first compares the new definition with the stored one and writes only when no detail
 * ranks above Warning. Subclasses extend BuildMethodDefinition to add fields such as the ultimate
 * index, which AssertCompatible then checks.
 */
using Prirebex.Model;
using Prirebex.Model.Interface;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public abstract class MethodBaseTemplate: TableTemplateBase
    {
        protected override Realization Create(string instanceModifier, int idOffset, INameSpace nameSpace)
        {
            IObjectDefinitionManager manager = nameSpace.DefinitionManager;
            var errors = new List<TableErrorDetail>(this.AssertUniqueNames(manager));
            if(errors.Count == 0)
            {
                // Building the definition sits inside the try, so an exception from
                // BuildMethodDefinition or from CreateNewMethod is caught.
                try
                {
                    var ci = manager.CreateNewMethod(BuildMethodDefinition(nameSpace));
                    if (FolderId.HasValue) { manager.MoveIdToSubGroup(ci.Id, FolderId.Value); }
                    return new Realization { TableRef = ci };
                }
                catch(Exception ex)
                {
                    // The exception's message becomes a Fatal detail, and control falls through to
                    // the placeholder result below.
                    var e = new TableErrorDetail { Message = ex.Message, Severity = TableErrorSeverity.Fatal };
                    errors.Add(e);
                }
            }
            // Reached on a name clash or a caught exception; the placeholder uses the local id,
            // since nothing was stored.
            var tableError = new CatalogItem(this.LocalId, this.Name, this.TableType, null);
            return new Realization { TableRef = tableError, Problems = new TableError { Details = errors, Original = tableError } };
        }

        protected override Realization Update(CatalogItem existing, INameSpace nameSpace)
        {
            var errors = new List<TableErrorDetail>();
            var manager = nameSpace.DefinitionManager;
            errors.AddRange(AssertUniqueNames(manager, existing));
            // Unlike in Create, an exception thrown while building here is not caught and reaches
            // the caller.
            var newDefinition = BuildMethodDefinition(nameSpace);
            errors.AddRange(AssertCompatible(manager, existing, newDefinition));
            if (errors.Count == 0 || errors.Max(d => d.Severity) <= TableErrorSeverity.Warning)
            {
                // BuildMethodDefinition stamps the template's LocalId, so the stored id replaces
                // it before UpdateMethod.
                newDefinition.Id = existing.Id;
                manager.UpdateMethod(newDefinition);
            }
            var ci = manager.GetCatalogEntry(existing.Id, TableType);
            return new Realization { TableRef = ci, Problems = errors.Count <= 0 ? null : new TableError { Details = errors, Original = existing } };
        }

        /// <summary>
        /// Compare against the existing object to see if it's updatable
        /// </summary>
        private IEnumerable<TableErrorDetail> AssertCompatible(IObjectDefinitionManager definitionManager, CatalogItem existing, MethodDefinition updatedDef)
        {
            var originalDef = definitionManager.GetMethodDefinition(existing.Id);
            // A null definition means the id does not belong to a method; after that Fatal detail
            // no other check runs.
            if (originalDef == null)
            {
                yield return new TableErrorDetail { Message = "Existing table is not a method", Severity = TableErrorSeverity.Fatal };
                yield break;
            }
            // Ultimate column and method type are compared only when the stored method has an
            // ultimate column; otherwise only the data-row basis is compared.
            if(originalDef.UltimateIndex.HasValue)
            {
                // Dropping the ultimate column is Fatal, but moving it is only a Warning and is
                // judged by column name: stored index 2 named Ult against new index 3 also named
                // Ult yields nothing.
                if (!updatedDef.UltimateIndex.HasValue)
                {
                    yield return new TableErrorDetail { Message = "Library definition does not specify ultimate column", Severity = TableErrorSeverity.Fatal };
                }
                else if(GetUltimateColumn(originalDef).Name != GetUltimateColumn(updatedDef).Name)
                {
                    yield return new TableErrorDetail { Message = "A different column is set as ultimate", Severity = TableErrorSeverity.Warning };
                }
                if (originalDef.MethodType != updatedDef.MethodType)
                {
                    yield return new TableErrorDetail { Message = $"Method type setting changed from {MethodType2String(originalDef.MethodType)} to {MethodType2String(updatedDef.MethodType)}", Severity = TableErrorSeverity.Warning };
                }
            }
            else
            {
                if (originalDef.Basis != updatedDef.Basis)
                {
                    // Basis is held as a number and cast to ReportBasis only to print readable
                    // names.
                    yield return new TableErrorDetail { Message = $"Data Row setting changed from {(ReportBasis) originalDef.Basis} to {(ReportBasis) updatedDef.Basis}", Severity = TableErrorSeverity.Warning };
                }
            }
            foreach (var e in VerifyNames(originalDef.Name, originalDef.ShortName))
            { yield return e; }
        }

        /// <summary>
        /// Maps four method types to display labels; any other value falls back to the enum's
        /// ToString, which prints the bare number for an undefined value such as 42.
        /// </summary>
        private string MethodType2String(int mtid)
        {
            var mt = (MethodType) mtid;
            switch (mt)
            {
                case MethodType.ALAE:
                    return "ALAE";
                case MethodType.Subrogation:
                    return "Salvage & Subrogation";
                case MethodType.ULAE:
                    return "ULAE";
                case MethodType.UNDEFINED:
                    return "UNDEFINED";
            }
            return mt.ToString();
        }

        /// <summary>
        /// Returns null when no ultimate index is set; an index beyond the column list throws from
        /// the indexer.
        /// </summary>
        private ColumnDefinition GetUltimateColumn(MethodDefinition md)
        {
            if (md.UltimateIndex.HasValue)
            { return md.Columns[md.UltimateIndex.Value]; }
            return null;
        }

        /// <summary>
        /// Create local version.
        /// </summary>
        protected virtual MethodDefinition BuildMethodDefinition(INameSpace nameSpace)
        {
            // Id is the template's LocalId, which Update overwrites with the stored id; a null
            // short name is stored as empty.
            return new MethodDefinition
                {
                    Id = LocalId,
                    Name = Name,
                    ShortName = ShortName ?? String.Empty,
                    Columns = BuildColumnDefinitions(nameSpace)
                };
        }
        public IList<ColumnTemplate> Columns { get; set; }

        /// <summary>
        /// Column formulas are bound against a NameSpace built from the parent and this template's
        /// columns, since the root namespace throws on column references; the parent's conflict
        /// mode carries over. Definitions keep template order, which matters because an ultimate
        /// index points into this list.
        /// </summary>
        private IList<ColumnDefinition> BuildColumnDefinitions(INameSpace nameSpace)
        {
            INameSpace localSpace = new NameSpace(nameSpace, Columns) { ConflictMode = nameSpace.ConflictMode };
            List<ColumnDefinition> colls = new List<ColumnDefinition>();
            foreach(var col in Columns)
            {
                // Decimals passes through int into DisplayDecimals, so the conversion goes by
                // numeric value.
                colls.Add(new ColumnDefinition
                {
                    Id = col.LocalId,
                    Name = col.Name,
                    DisplayType = col.DisplayType,
                    Header = col.Header,
                    Hidden = col.Hidden,
                    IsReadOnly = col.IsReadOnly,
                    ShowDecimals = (DisplayDecimals)(int)col.Decimals,
                    TotalingType = col.TotalingType,
                    IncludedStatistics = col.Statistics,
                    Formula = col.GetBoundFormula(localSpace)
                });
            }
            return colls;
        }

        /// <summary>
        /// Unlike input tables, the fallback token here is filed under ULAE.
        /// </summary>
        public override FormulaToken GetToken(DataObjectCategory category, CatalogItem mainTable)
        {
            // The catalogue gives its items no token, so a method is named by its id, as
            // RootNameSpace names it.
            return mainTable.FormulaTokens.SingleOrDefault() ?? new FormulaToken(mainTable.Name, mainTable.Id, DataObjectCategory.ULAE);
        }
    }

}
