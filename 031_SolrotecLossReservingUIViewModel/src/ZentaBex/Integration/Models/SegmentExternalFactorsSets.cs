/*
 * The external factors set mappings for one segment, keyed by SegmentUid. Mappings starts out
 * empty.
 */
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class SegmentExternalFactorsSets
    {
        public SegmentExternalFactorsSets()
        {
            Mappings = new List<ExternalFactorsSetsMapping>();
        }

        public string SegmentUid { get; set; }

        public List<ExternalFactorsSetsMapping> Mappings { get; set; }
    }
}
