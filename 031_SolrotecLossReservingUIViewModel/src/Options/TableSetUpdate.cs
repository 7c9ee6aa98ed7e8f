/*
 * Read-only record of the catalog items added to and removed from a table set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model;

namespace Solrotec.LossReserving.UI.ViewModel.Options
{
    public class TableSetUpdate
    {
        public IReadOnlyList<CatalogItemReference> Added { get; }
        public IReadOnlyList<CatalogItemReference> Removed { get; }

        /// <summary>
        /// Each argument is copied into a new read-only list, so later changes to the source
        /// sequence do not show through, and null becomes an empty list.
        /// </summary>
        public TableSetUpdate(IEnumerable<CatalogItemReference> added, IEnumerable<CatalogItemReference> removed)
        {
            Added = (added ?? Enumerable.Empty<CatalogItemReference>()).ToList().AsReadOnly();
            Removed = (removed ?? Enumerable.Empty<CatalogItemReference>()).ToList().AsReadOnly();
        }

        private static IReadOnlyList<CatalogItemReference> empty = Array.Empty<CatalogItemReference>();
        private IReadOnlyList<CatalogItemReference> ToList(IEnumerable<CatalogItemReference> list) => list?.ToList().AsReadOnly() ?? empty;
    }
}
