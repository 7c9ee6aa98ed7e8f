/*
 * Types for a data-mapping dialog. The Prism confirmation request carries the fields to map and a
 * limit flag, Limit is a name/value pair, and ConfiguredDataMapping pairs names with catalog items
 * and adds a limit and a missing-data-as-zero flag.
 */
using System.Collections.Generic;
using Solrotec.Data.Interfaces;
using Prism.Interactivity.InteractionRequest;


namespace Solrotec.LossReserving.UI.ViewModel.Interactions
{
    public class ConfigureDataMapping : Confirmation
    {
        public IEnumerable<DataField> Mapping { get; set; }

        public bool HasLimit { get; set; }
    }
    public class Limit
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class ConfiguredDataMapping
    {
        public IDictionary<string, Belnevan.Client.Common.CatalogItem> Mapping { get; set; }
        public int Limit { get; set; }
        public bool TreatMissingDataAsZero { get; set; }
    }
}
