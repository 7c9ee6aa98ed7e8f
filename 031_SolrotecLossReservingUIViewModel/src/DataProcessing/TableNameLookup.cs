/*
 * Resolves a table or exhibit name typed as text to a catalog item and the data category it refers
 * to. The constructor walks the catalog once and builds case-insensitive indexes for input tables
 * (by name, long name and a "T" id) and for exhibits (by name variants and "E"/"I" ids). Get
 * searches the table indexes first, then the exhibit indexes, so a table wins when both share a
 * name. The indexes are fixed at construction, so later catalog changes are not seen.
 */
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Utility;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.DataProcessing
{
    internal class TableNameLookup
    {
        private readonly ILookup<string, CatalogItem> _tableNameIndex;
        private readonly ILookup<string, CatalogItem> _tableLongNameIndex;
        private readonly ILookup<string, CatalogItem> _tableIdIndex;
        private readonly ILookup<string, Tuple<CatalogItem, DataObjectCategory>> _exhibitNameIndex;
        private readonly ILookup<string, Tuple<CatalogItem, DataObjectCategory>> _exhibitLongNameIndex;
        private readonly ILookup<string, Tuple<CatalogItem, DataObjectCategory>> _exhibitIdIndex;

        public TableNameLookup(IObjectDefinitionManager odm)
        {
            // Only input-table leaves are kept here, so GetIndexName gives each of them the "T"
            // form; DisplayId 7 becomes "T7".
            var catalogLeafs = odm.GetCatalogRoot().TraverseLeafs().Where(ci => ci.DataObjectType == DataObjectType.InputObject).ToList();

            _tableNameIndex = catalogLeafs.ToLookup(ci => ci.Name, StringComparer.OrdinalIgnoreCase);
            _tableLongNameIndex = catalogLeafs.ToLookup(ci => ci.LongName, StringComparer.OrdinalIgnoreCase);
            _tableIdIndex = catalogLeafs.ToLookup(GetIndexName, StringComparer.OrdinalIgnoreCase);

            var exhibitLeafs = odm.GetCatalogRoot().TraverseLeafs().Where(ci => ci.DataObjectType == DataObjectType.ExhibitDefinitionObject).ToList();

            // Each exhibit gets four keys from GetNameList. For an exhibit named "Paid", "Paid"
            // and "Paid (SDF)" map to Selection, while "Interpolated Paid" and "Interpolated Paid
            // (SDF)" map to Interpolated.
            _exhibitNameIndex = exhibitLeafs
                .SelectMany(ci => GetNameList(ci, i => i.Name))
                .ToLookup(t => t.Item1, t => Tuple.Create(t.Item2, t.Item3), StringComparer.OrdinalIgnoreCase);

            _exhibitLongNameIndex = exhibitLeafs
                .SelectMany(ci => GetNameList(ci, i => i.LongName))
                .ToLookup(t => t.Item1, t => Tuple.Create(t.Item2, t.Item3), StringComparer.OrdinalIgnoreCase);

            // An exhibit with DisplayId 3 is found as "E3" for the Selection series or "I3" for
            // the Interpolated series.
            _exhibitIdIndex = exhibitLeafs
                .SelectMany(GetIndexList)
                .ToLookup(t => t.Item1, t => Tuple.Create(t.Item2, t.Item3), StringComparer.OrdinalIgnoreCase);
        }

        private IEnumerable<Tuple<string, CatalogItem, DataObjectCategory>> GetNameList(CatalogItem ci, Func<CatalogItem, string> nameAccessor)
        {
            var name = nameAccessor(ci);

            yield return Tuple.Create(name, ci, DataObjectCategory.Selection);
            yield return Tuple.Create($"{name} (SDF)", ci, DataObjectCategory.Selection);
            yield return Tuple.Create($"Interpolated {name}", ci, DataObjectCategory.Interpolated);
            yield return Tuple.Create($"Interpolated {name} (SDF)", ci, DataObjectCategory.Interpolated);
        }

        private IEnumerable<Tuple<string, CatalogItem, DataObjectCategory>> GetIndexList(CatalogItem ci)
        {
            yield return Tuple.Create($"E{ci.DisplayId}", ci, DataObjectCategory.Selection);
            yield return Tuple.Create($"I{ci.DisplayId}", ci, DataObjectCategory.Interpolated);
        }

        /// <summary>
        /// Maps a catalog item to a one-letter prefix by type plus its DisplayId. Types not listed
        /// fall back to "D".
        /// </summary>
        private static string GetIndexName(CatalogItem ci)
        {
            switch (ci.DataObjectType)
            {
                case DataObjectType.InputObject:
                    return $"T{ci.DisplayId}";
                case DataObjectType.InputSeriesObject:
                    return $"S{ci.DisplayId}";
                case DataObjectType.ExhibitDefinitionObject:
                    return $"E{ci.DisplayId}";
                case DataObjectType.OldMorphedObject:
                    return $"M{ci.DisplayId}";
                case DataObjectType.RunReportObject:
                    return $"R{ci.DisplayId}";
                default:
                    return $"D{ci.DisplayId}";
            }
        }

        /// <summary>
        /// Search order is table name, table long name, table id, then exhibit name, long name and
        /// id, and the first hit wins. Table hits are always paired with Cumulative, while exhibit
        /// hits carry the category stored with their key.
        /// </summary>
        public Tuple<CatalogItem, DataObjectCategory> Get(string name)
        {
            var result = _tableNameIndex.GetOrDefault(name) ??
                _tableLongNameIndex.GetOrDefault(name) ??
                _tableIdIndex.GetOrDefault(name);

            if (result != null)
                return Tuple.Create(result, DataObjectCategory.Cumulative);

            return _exhibitNameIndex.GetOrDefault(name) ??
                _exhibitLongNameIndex.GetOrDefault(name) ??
                _exhibitIdIndex.GetOrDefault(name);
        }
    }
}
