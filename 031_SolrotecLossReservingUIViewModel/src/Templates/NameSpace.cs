/*
 * Local scope over a set of table templates that realizes each template into a catalog item only
 * when something first needs it. Formula references are tried against local templates first and
 * then handed to the parent scope. Realizing a template resolves its own references through this
 * same scope, so dependencies are realized before the tables that use them. A sentinel marks
 * templates still being realized, which turns circular formulas into an exception. CreateTables
 * then realizes every template and reports errors, plus stored tables that no template produced.
 */
using Prirebex.Model.Interface;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    /// <summary>
    /// Represents a local set of tables in a collection.
    /// </summary>
    /// <remarks>This is a full scope for the purposes of resolving references, even though the user interface resumes downstream of tables. </remarks>
    public class NameSpace: INameSpace
    {
        private readonly INameSpace parentSpace;
        /// <summary>
        /// Holds one holder per template, in input order. Each holder caches its realization and
        /// errors, so a template that has been realized is not realized again.
        /// </summary>
        private IList<TemplateHolder> localSpace;

        public string GetUniqueName(FormulaToken token)
        {
            throw new NotSupportedException();
        }

        public ConflictMode ConflictMode { get; set; }

        private class TemplateHolder
        {
            public ITableTemplate template;
            public CatalogItem realization;

            public TableError Error { get; set; }
        }
        public NameSpace(INameSpace parentSpace, IEnumerable<ITableTemplate> inputs)
        {
            this.parentSpace = parentSpace;
            localSpace = inputs.Select(inputTemplate => new TemplateHolder { template = inputTemplate }).ToList();
        }

        public IObjectDefinitionManager DefinitionManager
        {
            get {return parentSpace.DefinitionManager; }
        }

        public FormulaToken Resolve(DeferredReference deferredReference)
        {
            return this.ResolveLocal(deferredReference) ?? this.parentSpace.Resolve(deferredReference);
        }

        private FormulaToken ResolveLocal(DeferredReference deferredReference)
        {
            // When several templates match the name and category, only the first is used.
            var theSpace = localSpace.Where(holder => holder.template.IsMatching(deferredReference.User, deferredReference.Category)).ToArray();
            if(theSpace.Length == 0)
            {
                return null;
            }
            var catalogItem = Realize(theSpace[0]);
            return theSpace[0].template.GetToken(deferredReference.Category, catalogItem);
        }

        /// <summary>
        /// Sentinel placed in a holder while its template is being realized.
        /// </summary>
        private static readonly CatalogItem CycleToken = new CatalogItem(-1, "Cycle Token", 0, null);

        private CatalogItem Realize(TemplateHolder holder)
        {
            if (holder.realization != null)
            {
                if (holder.realization == CycleToken)
                {
                    throw new ArgumentException("There is a circular reference in formulas");
                }
                return holder.realization;
            }
            // Marking before the call is what detects cycles. If A's formula references B and B's
            // references A, realizing A realizes B, B resolves A, finds the sentinel and throws.
            holder.realization = CycleToken;
            // This scope is passed in so the template's own references resolve here. On this path
            // the instance modifier and id offset are always empty and zero.
            var r = holder.template.Realize(String.Empty, 0, this);
            holder.Error = r.Problems;
            // The sentinel is replaced by the returned entry, which may be a placeholder when
            // creation failed.
            return holder.realization = r.TableRef;
        }

        /// <summary>
        /// Create the Input Summary Tables as CatalogItems, lazily.
        /// </summary>
        /// <param name="existing">The previous definition, which the created tables are updated to.  Tables present in the previous definition but not desired anymore are reported as data loss.</param>
        /// <returns>The result from the routine</returns>
        public IList<TableError> CreateTables(IEnumerable<CatalogItem> existing = null)
        {
            // Stored tables are keyed by id, and an id seen twice keeps the last item. Each id a
            // template realizes is removed, so what remains was stored but is no longer produced.
            // For example, existing ids 5 and 7 with only 5 realized leave 7 reported as data
            // loss.
            Dictionary<int, CatalogItem> leftovers = new Dictionary<int, CatalogItem>();
            if (existing != null)
            {
                foreach (var e in existing) { leftovers[e.Id] = e; }
            }
            var e2 = new List<TableError>();
            foreach (var template in localSpace)
            {
                // Templates already realized while resolving another template's formula come from
                // the cache here.
                CatalogItem ci = Realize(template);
                if(template.Error != null)
                {
                    e2.Add(template.Error);
                }
                leftovers.Remove(ci.Id);
            }
            foreach (var c in leftovers.Values)
            {
                e2.Add(new TableError { Original = c, Details = new[] {new TableErrorDetail {Priority = 0, Severity = TableErrorSeverity.DataLoss} } });
            }
            return e2;
        }
    }
}
