/*
 * Prism confirmation payload that carries the partition sets offered for a triangle import.
 */
using System.Collections.Generic;
using Solrotec.Data.Interfaces;
using Prism.Interactivity.InteractionRequest;

namespace Solrotec.LossReserving.UI.ViewModel.Interactions
{
    public class ConfigureTriangleImport : Confirmation
    {
        public IList<PartitionSet> Projects { get; set; }
    }
}
