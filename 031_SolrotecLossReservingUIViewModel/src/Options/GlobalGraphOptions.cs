/*
 * Holds a set of comparison ids; duplicates, judged by ReserverProIdComparer rather than plain
 * equality, collapse into one entry on construction.
 */
using System.Collections.Generic;
using Solrotec.ReservePro.Services;

namespace Solrotec.LossReserving.UI.ViewModel.Options
{
    internal class GlobalGraphOptions
    {
        private HashSet<int> _compareIds = new HashSet<int>(new ReserverProIdComparer());
        public GlobalGraphOptions(IEnumerable<int> compareIds)
        {
            _compareIds.UnionWith(compareIds);
        }

        public IEnumerable<int> CompareIds => _compareIds;
    }
}
