/*
 * Adds a named segment with a given Guid, and is disposable.
 */
using System;

namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
    public interface ISegmentCloner : IDisposable
    {
        Segment AddSegment(string segmentName, string segmentDescription, Guid uid);

    }
}
