/*
 * Holds a named library of external factors sets, with audit fields for who created it and who
 * last changed it. The constructor starts ExternalFactorsSets as an empty list, though the setter
 * can still replace it with null.
 */
using System;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class ExternalFactorsLibrary
    {
        public ExternalFactorsLibrary()
        {
            ExternalFactorsSets = new List<ExternalFactorsSet>();
        }

        public Guid Id { get; set; }

        public string SourceFile { get; set; }

        public string Name { get; set; }

        public string Comments { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreatedOn { get; set; }

        public string LastModifiedBy { get; set; }

        public DateTime LastModifiedOn { get; set; }

        public List<ExternalFactorsSet> ExternalFactorsSets { get; set; }
    }
}
