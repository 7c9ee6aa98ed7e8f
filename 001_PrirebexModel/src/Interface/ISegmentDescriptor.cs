/*
 * Read-only identity of a segment: Guid id, name and description.
 */
using System;

namespace Prirebex.Model.Interface
{
    public interface ISegmentDescriptor
    {
        Guid Id { get; }
        string Name { get; }
        string Description { get; }
    }
}
