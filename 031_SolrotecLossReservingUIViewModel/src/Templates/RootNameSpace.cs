/*
 * Resolves names used in formulas at the top level against the catalog from the definition
 * manager, and writes stored references back as quoted names. The catalog is loaded once, on first
 * use, into a map from each of seven categories to its items, so later catalog changes are not
 * seen by the same instance. Resolve matches names case-insensitively and picks lookups by
 * category, while GetUniqueName finds items by id. Name lookups return null on no match; Resolve
 * throws for column references and for category-free names that are ambiguous or missing.
 */
using Prirebex.Model.Interface;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Formula;
using Belnevan.Client.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public class RootNameSpace : INameSpace
    {
        private readonly IObjectDefinitionManager externals;
        /// <summary>
        /// Filled by LoadCatalog on first access to Value; Lazy's default mode runs the load once
        /// even across threads.
        /// </summary>
        private readonly Lazy<IDictionary<DataObjectCategory, IEnumerable<CatalogItem>>> catalog;

        public RootNameSpace(IObjectDefinitionManager externals)
        {
            this.externals = externals;
            this.catalog = new Lazy<IDictionary<DataObjectCategory, IEnumerable<CatalogItem>>>(LoadCatalog);
        }
        /// <summary>
        /// Decides id equality when GetUniqueName searches by RefId; name lookups do not use it.
        /// </summary>
        private static IEqualityComparer<int> comparer = new Solrotec.ReservePro.Services.ReserverProIdComparer();

        /// <summary>
        /// Fixed to Error; the nested namespaces built for column templates copy this value.
        /// </summary>
        public ConflictMode ConflictMode { get { return ConflictMode.Error; } }

        public IObjectDefinitionManager DefinitionManager
        {
            get { return externals; }
        }

        public FormulaToken Resolve(DeferredReference deferredReference)
        {
            switch (deferredReference.Category)
            {
                // The categories are FormulaNamespace's, whose suffixes GetUniqueName writes and
                // ParseName reads back; "(ULT)" reads back as ULAE.
                case DataObjectCategory.Loss:
                    return GetInput(deferredReference.User);
                case DataObjectCategory.ULAE:
                    // Tries the ULAE category first and falls back to Ultimate, so a name present
                    // in both resolves to the ULAE item.
                    return GetCalculatedUltimate(deferredReference.User) ?? GetSelectedUltimate(deferredReference.User);
                case DataObjectCategory.Column:
                    throw new ArgumentException("Root scope cannot resolve columns");
                case DataObjectCategory.PULAE:
                    return GetHistoricalUltimate(deferredReference.User);
                case DataObjectCategory.IClaim:
                    return GetInterpolatedFactors(deferredReference.User);
                case DataObjectCategory.Claim:
                    return GetSelectedFactors(deferredReference.User);
                case DataObjectCategory.Premium:
                    return GetMethodData(deferredReference.User);
                case DataObjectCategory.Ultimate:
                    return GetSelectedUltimate(deferredReference.User);
                default:
                    // Any other category goes through the ambiguity-checked search in GetTable.
                    return GetTable(deferredReference.User);
            }
        }

        private IDictionary<DataObjectCategory, IEnumerable<CatalogItem>> LoadCatalog()
        {
            IDictionary<DataObjectCategory, IEnumerable<CatalogItem>> cm = new Dictionary<DataObjectCategory, IEnumerable<CatalogItem>>();
            var fn = new FormulaNamespace(externals.GetCatalogRoot());
            // Only these seven categories are loaded; GetToken indexes the map directly, so it may
            // only be asked for one of them.
            foreach (var cat in new[] { DataObjectCategory.Loss, DataObjectCategory.Claim, DataObjectCategory.IClaim, DataObjectCategory.ULAE, DataObjectCategory.Ultimate, DataObjectCategory.PULAE, DataObjectCategory.Premium })
            {
                // ToArray materializes each list so later lookups don't enumerate LoadDataObjects
                // again; only the first element of each tuple is kept.
                cm.Add(cat, fn.LoadDataObjects(cat).Select(t => t.Item1).ToArray());
            }
            return cm;

        }

        public string GetUniqueName(FormulaToken token)
        {
            // A token without a stored id is returned as its user text, unchanged.
            if (!token.RefId.HasValue) { return token.User; }
            var nm = FormulaNamespace.ParseName(token.User);
            IEnumerable<CatalogItem> cis;
            CatalogItem ci = null;
            DataObjectCategory result = 0;
            // The category parsed from the name's suffix is searched first; if the id is not
            // there, every category is scanned in the dictionary's order, so a suffix naming a
            // different category still resolves to the one holding the id.
            if (this.catalog.Value.TryGetValue(nm.Item2, out cis))
            {
                result = nm.Item2;
                ci = cis.FirstOrDefault(c => comparer.Equals(c.Id, token.RefId.Value));
            }
            if (ci == null)
            {
                foreach (var pair in this.catalog.Value)
                {
                    // result tracks the loop and keeps the key where the break happens, so the
                    // suffix written names the category the item was found in.
                    result = pair.Key;
                    ci = pair.Value.FirstOrDefault(c => comparer.Equals(c.Id, token.RefId.Value));
                    if (ci != null) { break; }
                }
            }
            if (ci == null)
                throw new ArgumentException("Reference not found: " + token);
            // Example: RefId 7 found among Claim items named Paid gives Paid plus the Claim suffix
            // in parentheses, wrapped in double quotes.
            return $"\"{ci.Name} ({FormulaNamespace.GetSuffix(result)})\"";
        }
        /// <summary>
        /// Searches inputs, selected factors and ultimates together; a name found in more than one
        /// group throws as ambiguous, and interpolated factors and premium data are not searched.
        /// Example: Paid existing as both a Loss table and a Claim table throws rather than
        /// preferring the input.
        /// </summary>
        private FormulaToken GetTable(string user)
        {
            FormulaToken i = GetInput(user);
            FormulaToken f = GetSelectedFactors(user);
            FormulaToken u = GetUltimate(user);
            if (i != null)
            {
                if (f != null || u != null)
                { throw new ArgumentException("Ambiguous name"); }
                return i;
            }
            if (f != null)
            {
                if (u != null)
                { throw new ArgumentException("Ambiguous name"); }
                return f;
            }
            if (u == null)
            {
                throw new ArgumentException("Table not found");
            }
            return u;
        }

        private bool Match(string name, CatalogItem ci)
        {
            // Ordinal and case-insensitive, so paid matches Paid.
            return String.Equals(name, ci.Name, StringComparison.OrdinalIgnoreCase);
        }

        private FormulaToken GetToken(string user, DataObjectCategory category)
        {
            // The first match wins when a category holds duplicate names, and the token carries
            // the catalog's spelling rather than the user's.
            var ci = catalog.Value[category].FirstOrDefault(c => Match(user, c));
            if (ci == null) { return null; }
            return new FormulaToken(ci.Name, ci.Id, category);
        }

        private FormulaToken GetUltimate(string user)
        {
            // Within the ultimate group the order Ultimate, PULAE, ULAE decides, so a name found
            // in two of these is not treated as ambiguous.
            return GetToken(user, DataObjectCategory.Ultimate) ?? GetToken(user, DataObjectCategory.PULAE) ?? GetToken(user, DataObjectCategory.ULAE);
        }

        private FormulaToken GetMethodData(string user)
        {
            return GetToken(user, DataObjectCategory.Premium);
        }

        private FormulaToken GetSelectedFactors(string user)
        {
            return GetToken(user, DataObjectCategory.Claim);
        }

        private FormulaToken GetInterpolatedFactors(string user)
        {
            return GetToken(user, DataObjectCategory.IClaim);
        }

        private FormulaToken GetHistoricalUltimate(string user)
        {
            return GetToken(user, DataObjectCategory.PULAE);
        }

        private FormulaToken GetSelectedUltimate(string user)
        {
            return GetToken(user, DataObjectCategory.Ultimate);
        }

        private FormulaToken GetCalculatedUltimate(string user)
        {
            return GetToken(user, DataObjectCategory.ULAE);
        }

        private FormulaToken GetInput(string user)
        {
            return GetToken(user, DataObjectCategory.Loss);
        }
    }

}
