/*
 * Turns an input-table template into a stored array definition through the namespace's definition
 * manager. Create makes a new array only when no name clash is found. Update rewrites an existing
 * array after checking it against the stored shape, resizability and formula. Both return a
 * Realization whose TableRef is the created or re-read catalog entry and whose Problems carries
 * any collected error details.
 */
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public class InputTemplate : TableTemplateBase
    {
        public ValueShape Shape { get; set; }
        public bool Resizable { get; set; }
        public override DataObjectType TableType
        {
            // A scalar shape maps to ScalarInput; every other shape maps to Input.
            get { return Shape == ValueShape.Scalar ? DataObjectType.ScalarInput : DataObjectType.Input; }
        }
        protected override Realization Create(string instanceModifier, int idOffset, INameSpace nameSpace)
        {
            IObjectDefinitionManager manager = nameSpace.DefinitionManager;
            // The uniqueness check is copied into a list so it runs once and its count can be
            // tested; any clash at all skips creation.
            var errors = new List<TableErrorDetail>(this.AssertUniqueNames(manager));
            if(errors.Count == 0)
            {
                var ci = manager.CreateNewArray(this.LocalId, Name, ShortName, Shape, this.DisplayType, Decimals, GetBoundFormula(nameSpace), Resizable, DisplayTotalsRow);
                // The array is moved into a folder only when one is set.
                if (FolderId.HasValue) { manager.MoveIdToSubGroup(ci.Id, FolderId.Value); }
                return new Realization { TableRef = ci };
            }
            // On a name clash no array exists, so a placeholder catalog item carrying the
            // template's local id, name and type stands in as TableRef for the errors.
            var tableError = new CatalogItem(this.LocalId, this.Name, this.TableType, null);
            return new Realization { TableRef = tableError, Problems = new TableError { Details = errors, Original = tableError } };
        }

        protected override Realization Update(CatalogItem existing, INameSpace nameSpace)
        {
            var errors = new List<TableErrorDetail>();
            var manager = nameSpace.DefinitionManager;
            errors.AddRange(AssertUniqueNames(manager, existing));
            var formula = GetBoundFormula(nameSpace);
            // Compatibility is checked against the formula as bound now, so a template that newly
            // gains a formula is caught below.
            errors.AddRange(AssertCompatibility(existing, manager, formula));
            // The definition is written when there are no details or the worst one ranks at most
            // Warning; any detail ranked above Warning blocks the write.
            if (errors.Count == 0 || errors.Max(d => d.Severity) <= TableErrorSeverity.Warning)
            {
                // A null short name and a null formula become empty values, and Decimals is
                // reduced to a flag: 0 passes false, while any other count, say 2, passes only
                // true.
                manager.UpdateDefinition(existing.Id, Name, ShortName ?? String.Empty, DisplayType, Decimals != 0, formula ?? FormulaToken.Empty, DisplayTotalsRow);
            }
            // The entry is read back even when the write was skipped, so the result reflects what
            // is stored rather than the template.
            var ci = manager.GetCatalogEntry(existing.Id, TableType);
            // Problems stays null on a clean update, while warnings are still reported alongside a
            // write that went ahead.
            return new Realization { TableRef = ci, Problems = errors.Count <= 0 ? null : new TableError { Details = errors, Original = existing } };
        }

        /// <summary>
        /// Yields lazily and reports nothing when the id has no table definition. Changed
        /// resizability, changed shape and adding a formula to a table that had none each count as
        /// data loss; removing a formula is not reported here.
        /// </summary>
        private IEnumerable<TableErrorDetail> AssertCompatibility(CatalogItem catalogItem, IObjectDefinitionManager definitionManager, IList<FormulaToken> formula)
        {
            var triangle = definitionManager.GetTableDefinition(catalogItem.Id);
            if (triangle != null)
            {
                var existingShape = triangle.Shape;
                if (triangle.IsResizable != Resizable) { yield return new TableErrorDetail { Message = "Resizable option does not match", Severity = TableErrorSeverity.DataLoss }; }
                if (existingShape != Shape) { yield return new TableErrorDetail { Message = "Mismatched shape", Severity = TableErrorSeverity.DataLoss }; }
                if (FormulaHelper.IsEmpty(triangle.Formula) && !FormulaHelper.IsEmpty(formula)) { yield return new TableErrorDetail { Message = "Replaced by a formula", Severity = TableErrorSeverity.DataLoss }; }
                // Name checks against the stored name and short name follow the structural ones.
                foreach (var e in VerifyNames(triangle.Name, triangle.ShortName)) { yield return e; }
            }
        }

        protected override bool IsMatchingCategory(DataObjectCategory category)
        {
            // "(ID)", the suffix RootNameSpace writes for a user table (FormulaNamespace's Loss).
            return category == DataObjectCategory.Loss;
        }

        public override FormulaToken GetToken(DataObjectCategory category, CatalogItem mainTable)
        {
            // Throws if the table exposes more than one formula token; the catalogue gives its
            // items none, so a table without one is named by its id, as RootNameSpace names it.
            return mainTable.FormulaTokens.SingleOrDefault() ?? new FormulaToken(mainTable.Name, mainTable.Id, DataObjectCategory.Loss);
        }

        public bool DisplayTotalsRow { get; set; }
    }

}
