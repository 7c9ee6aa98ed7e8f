/*
 * Links one library Guid to one external factors set Guid.
 */
using System;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class ExternalFactorsSetsMapping
    {
        public Guid LibraryId { get; set; }

        public Guid ExternalFactorsSetId { get; set; }
    }
}
