/*
 * Pairs the catalog entry a template realized with any problems found.
 */
using Belnevan.Client.Common;


namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public class Realization
    {
        public CatalogItem TableRef { get; set; }

        public TableError Problems { get; set; }
    }
}
