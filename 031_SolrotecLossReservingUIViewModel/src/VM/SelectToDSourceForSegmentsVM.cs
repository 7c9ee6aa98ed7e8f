using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// Links the project's segments to segments of a data source: a target per project segment,
    /// each picking a source segment and split from the source tree of Source.
    /// </summary>
    public class SelectToDSourceForSegmentsVM
    {
        public SelectToDSourceForSegmentsVM(IEnumerable<Segment> segments, DataConnectionViewModel source)
        {
            Source = source;
            Segments = segments.Select(s => new TargetSegment(s, source.Queries)).ToList();
        }

        public DataConnectionViewModel Source { get; }

        public IList<TargetSegment> Segments { get; }
    }
}
