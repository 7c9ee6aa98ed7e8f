/*
 * Describes an exhibit table and applies it to a namespace's definition manager. Matching accepts
 * a name directly or after removing an "Interpolated " prefix. Create and Update first collect
 * error details. Create adds a new exhibit only when the name checks pass. Update writes unless
 * some detail is more severe than BrokenDependency. The remaining members pick the formula token
 * and scan the formula's deferred references.
 */
using Prirebex.Model;
using Prirebex.Model.Interface;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public class ExhibitTemplate : TableTemplateBase
    {
        public override DataObjectType TableType
        {
            get { return DataObjectType.Exhibit; }
        }

        /// <summary>
        /// Passed to both CreateNewExhibit and UpdateExhibit; clearing it on an exhibit whose
        /// definition has SDFs adds a DataLoss detail during Update.
        /// </summary>
        public bool HasFactors { get; set; }

        public ExhibitType ExhibitType { get; set; }

        protected override bool IsMatchingCategory(DataObjectCategory category)
        {
            // "(SDF)", the suffix RootNameSpace writes for a user exhibit (FormulaNamespace's Claim).
            return category == DataObjectCategory.Claim;
        }

        /// <summary>
        /// Retries the base match with the prefix removed only when the plain match fails.
        /// Substring(13) drops exactly "Interpolated " (12 letters plus the space), so
        /// "Interpolated Paid" is tried as "Paid".
        /// </summary>
        public override bool IsMatching(string name, DataObjectCategory category)
        {
            bool result = base.IsMatching(name, category);

            if (!result && name.StartsWith("Interpolated ", System.StringComparison.OrdinalIgnoreCase))
            {
                return base.IsMatching(name.Substring(13), category);
            }
            return result;
        }

        protected override Realization Create(string instanceModifier, int idOffset, INameSpace nameSpace)
        {
            IObjectDefinitionManager manager = nameSpace.DefinitionManager;

            // Passes null for the existing item because no catalogue entry exists yet to compare
            // against.
            List<TableErrorDetail> details = new List<TableErrorDetail>(AssertUniqueNames(manager, null));
            if (details.Count == 0)
            {
                CatalogItem added = manager.CreateNewExhibit(LocalId, Name, ShortName, DisplayType, Decimals, HasFactors, GetBoundFormula(nameSpace), ExhibitType);
                if (FolderId.HasValue)
                {
                    manager.MoveIdToSubGroup(added.Id, FolderId.Value);
                }
                return new Realization()
                {
                    TableRef = added
                };
            }
            else
            {
                // When any name detail is reported, nothing is created in the manager; the caller
                // gets an unsaved catalogue item built from LocalId, Name and TableType, with the
                // details attached.
                CatalogItem chain = new CatalogItem(LocalId, Name, TableType);
                return new Realization()
                {
                    TableRef = chain,
                    Problems = new TableError() { Details = details, Original = chain }
                };
            }
        }

        /// <summary>
        /// Builds its result by merging the name-uniqueness and compatibility details. It then
        /// re-reads the catalogue entry so that TableRef reflects what the manager holds, and
        /// leaves Problems null when no detail was found.
        /// </summary>
        protected override Realization Update(CatalogItem existing, INameSpace nameSpace)
        {
            List<TableErrorDetail> details = new List<TableErrorDetail>();
            IObjectDefinitionManager manager = nameSpace.DefinitionManager;

            details.AddRange(AssertUniqueNames(manager, existing));
            details.AddRange(AssertCompatibility(existing, manager));

            // The Count check short-circuits before Max, which would throw on an empty list. The
            // severity test depends on the order of the TableErrorSeverity values.
            if (details.Count == 0 || details.Max(d => d.Severity) <= TableErrorSeverity.BrokenDependency)
            {
                // A null ShortName becomes an empty string here, unlike in Create.
                manager.UpdateExhibit(existing.Id, Name, ShortName ?? string.Empty, DisplayType, Decimals, HasFactors, GetBoundFormula(nameSpace), ExhibitType);
            }
            return new Realization()
            {
                TableRef = manager.GetCatalogEntry(existing.Id, DataObjectType.Exhibit),
                Problems = details.Count > 0 ? new TableError() { Details = details, Original = existing } : null
            };
        }

        /// <summary>
        /// Lazy iterator: a missing definition yields one Fatal detail and stops. Otherwise it may
        /// yield a DataLoss detail, then the name checks against the stored name and short name.
        /// </summary>
        private IEnumerable<TableErrorDetail> AssertCompatibility(CatalogItem existing, IObjectDefinitionManager definitionManager)
        {
            TableDefinition exhibit = definitionManager.GetTableDefinition(existing.Id);
            if (exhibit == null)
            {
                yield return new TableErrorDetail()
                {
                    Message = "Existing table is not an exhibit",
                    Severity = TableErrorSeverity.Fatal
                };
                yield break;
            }

            if (exhibit.HasSDF && !HasFactors)
            {
                yield return new TableErrorDetail()
                {
                    Message = "SDFs will be lost",
                    Severity = TableErrorSeverity.DataLoss
                };
            }

            foreach (TableErrorDetail detail in VerifyNames(exhibit.Name, exhibit.ShortName))
            {
                yield return detail;
            }
        }

        /// <summary>
        /// Picks the main table's token for the requested category, using DefinedExhibit when none
        /// is given. SingleOrDefault throws when more than one token matches; the catalogue gives
        /// its items none, so an exhibit without one is named by its id, as RootNameSpace names it.
        /// </summary>
        public override FormulaToken GetToken(DataObjectCategory category, CatalogItem mainTable)
        {
            if (category == DataObjectCategory.None)
            {
                category = DataObjectCategory.DefinedExhibit;
            }
            // The fallback token always has the Claim category, whatever category was requested.
            return mainTable.FormulaTokens.SingleOrDefault(t => t.Category == category) ?? new FormulaToken(mainTable.Name, mainTable.Id, DataObjectCategory.Claim);
        }

        /// <summary>
        /// Returns true at the first reference whose User is exactly "Develop" (case-sensitive); an
        /// empty Formula gives false.
        /// </summary>
        public bool UsesDevelopFunction()
        {
            foreach (DeferredReference reference in Formula)
            {
                if (reference.User == "Develop")
                {
                    return true;
                }
            }
            return false;
        }
    }
}
