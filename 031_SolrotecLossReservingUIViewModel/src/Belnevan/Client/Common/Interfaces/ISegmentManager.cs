/*
 * Tracks segments keyed by an external data reference, and holds the source server, data source
 * and valuation date shared by the segments it creates or returns.
 */
using System;
using System.Collections.Generic;

namespace Belnevan.Client.Common.Interfaces
{
    public interface ISegmentManager
    {
        bool ContainsKey(ExternalDataReference id);
        IList<ISegment> GetOrCreateSegments(ExternalDataReference dataLink, string name, List<string[]> dimensionNamesAndValues,
                                            IList<string> dimensions, IList<ISegment> targetSegments);
        string SourceDataServer { get; set; }
        string DataSourceRef { get; set; }
        bool HasLinkedSegments { get; }
        DateTime ValuationDate { get; set; }
    }
}
